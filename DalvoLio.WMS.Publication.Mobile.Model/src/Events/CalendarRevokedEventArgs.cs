using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Events
{
    /// <summary>
    /// Carries the functional message that came with the revoked calendar.
    /// </summary>
    public class CalendarRevokedEventArgs : EventArgs
    {
        public CalendarRevokedEventArgs(string functionalMessage)
        {
            FunctionalMessage = functionalMessage;
        }

        public string FunctionalMessage { get; private set; }
    }
}
