using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.TimeRegistration
{
    /// <summary>
    /// Whether the employee is clocked in, on a break or clocked out, and since when.
    /// </summary>
    public class EmployeeClockTimeStatus
    {
        public ClockStatus Status { get; set; }
        public DateTime? StatusSince { get; set; }
    }
}
