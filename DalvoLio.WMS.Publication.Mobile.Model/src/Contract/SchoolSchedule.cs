/*
 * Contract types for the employee's school timetables: each schedule holds from a start to an end
 * date, also given as week and year, and lists per weekday the times of day spent at school.
 * EmployeeSchoolSchedules wraps the list the web API returns.
 */
using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule
{
    public class SchoolShift
    {
        /// <summary>
        /// A time of day since midnight; the dates come from the enclosing schedule.
        /// </summary>
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
    }

    public class SchoolScheduleDay
    {
        public DayOfWeek Day { get; set; }
        public List<SchoolShift> Shifts { get; set; }
    }

    /// <summary>
    /// A weekly school timetable that holds from its start week until its end week.
    /// </summary>
    public class EmployeeSchoolSchedule
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public short StartWeek { get; set; }
        public short EndWeek { get; set; }
        public short StartYear { get; set; }
        public short EndYear { get; set; }
        public List<SchoolScheduleDay> SchoolDays { get; set; }
    }

    public class EmployeeSchoolSchedules
    {
        public List<EmployeeSchoolSchedule> SchoolSchedules { get; set; }
    }
}
