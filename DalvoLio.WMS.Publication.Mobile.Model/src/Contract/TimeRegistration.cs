using System;

namespace DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration
{
    public enum ClockStatus
    {
        ClockedOut,
        ClockedIn,
        OnBreak
    }

    /// <summary>
    /// The employee's clock state and when it began (null when clocked out).
    /// </summary>
    public class EmployeeClockTimeStatus
    {
        public ClockStatus Status { get; set; }
        public DateTime? StatusSince { get; set; }
    }
}
