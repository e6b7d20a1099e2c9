using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Events
{
    /// <summary>
    /// Carries the webcal address of the newly activated calendar.
    /// </summary>
    public class CalendarActivatedEventArgs : EventArgs
    {
        public CalendarActivatedEventArgs(Uri calendarUri)
        {
            CalendarUri = calendarUri;
        }

        public Uri CalendarUri { get; private set; }
    }
}
