/*
 * Wire shape of one weekly recurring availability window: a weekday with a start and end time of
 * day.
 */
using System;

namespace DalvoLio.WMS.Publication.WebApi.Contract.Availability
{
    public class EmployeeAvailability
    {
        public long EmployeeAvailabilityId { get; set; }
        public DayOfWeek Day { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
    }
}
