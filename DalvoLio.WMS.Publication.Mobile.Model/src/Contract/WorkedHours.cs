/*
 * Contract types for worked hours: the periods for which hours can be asked, and per day a start
 * moment with the total time worked that day.
 */
using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.WebApi.Contract.WorkedHours
{
    public class AvailableWorkedHoursPeriods
    {
        public List<Period> Periods { get; set; }
    }

    public class EmployeeWorkedHoursOnDay
    {
        public DateTime StartTime { get; set; }
        public TimeSpan WorkedHours { get; set; }
    }

    public class EmployeeWorkedHours
    {
        public List<EmployeeWorkedHoursOnDay> WorkedHoursPerDay { get; set; }
    }
}
