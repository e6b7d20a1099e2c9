using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.WebApi.Contract.Schedule
{
    /// <summary>
    /// A shift or a break of the employee's published schedule.
    /// </summary>
    public class Shift
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsPause { get; set; }
        public long TaskId { get; set; }
        public string TaskDescription { get; set; }
        public string Department { get; set; }
        public long DepartmentOrganizationLinkIdWorkedFor { get; set; }
        public long ShopOrganizationLinkIdWorkedFor { get; set; }
        public string ShopDescriptionWorkedFor { get; set; }
    }

    /// <summary>
    /// The weeks for which a schedule is published.
    /// </summary>
    public class AvailableSchedules
    {
        public List<Period> HistoricPeriods { get; set; }
        public Period CurrentPeriod { get; set; }
        public List<Period> FuturePeriods { get; set; }
    }

    public class EmployeeSchedule
    {
        public List<Shift> Shifts { get; set; }
    }
}
