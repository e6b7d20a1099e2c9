using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.WorkedHours
{
    /// <summary>
    /// The hours worked on one day.
    /// </summary>
    public class WorkedHoursOnDay
    {
        public DateTime StartTime { get; set; }
        public TimeSpan WorkedHours { get; set; }

        /// <summary>
        /// Returns the weekday, e.g. "Monday".
        /// </summary>
        public string GetDisplayText()
        {
            return StartTime.ToString("dddd", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns the full date, e.g. "Monday 14 Dec 2026".
        /// </summary>
        public string GetFullDate()
        {
            return string.Format(CultureInfo.CurrentCulture, AppResource.FullDateFormat, StartTime);
        }
    }
}
