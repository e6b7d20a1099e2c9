using System;
using System.Collections.Generic;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule
{
    /// <summary>
    /// A school timetable that repeats every week from its start week until its end week.
    /// </summary>
    public class Pattern
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public short StartWeek { get; set; }
        public short EndWeek { get; set; }
        public short StartYear { get; set; }
        public short EndYear { get; set; }
        public IEnumerable<Shift> SchoolShifts { get; set; }

        /// <summary>
        /// Returns the weeks and the dates of the pattern, e.g. "Wk 3 - Wk 10: Mon January 12 - Sun March 8, 2027";
        /// the year is left out when both dates fall in the same year.
        /// </summary>
        public string GetDisplayLongText(string localizedWeek)
        {
            var format = StartDate.Year == EndDate.Year ? AppResource.DateSpanLongInOneYearFormatText : AppResource.DateSpanLongFormatText;
            return string.Format(CultureInfo.CurrentCulture, "{0} {1} - {0} {2}: ", localizedWeek, StartWeek, EndWeek)
                + string.Format(CultureInfo.CurrentCulture, format, StartDate, EndDate);
        }
    }
}
