using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule
{
    /// <summary>
    /// A weekly recurring school period on one day.
    /// </summary>
    public class Shift
    {
        public DayOfWeek Day { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }

        /// <summary>
        /// Returns the start and end time, e.g. "08:00 - 10:00".
        /// </summary>
        public string GetDisplayText()
        {
            return string.Format(CultureInfo.CurrentCulture, AppResource.StartEndTimeFormat, DateTime.MinValue + Start, DateTime.MinValue + End);
        }
    }
}
