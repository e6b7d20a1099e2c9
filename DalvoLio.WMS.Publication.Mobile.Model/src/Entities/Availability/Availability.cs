using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability
{
    /// <summary>
    /// A weekly recurring time of day on which the employee is available.
    /// </summary>
    public class Availability
    {
        public long Id { get; set; }
        public DayOfWeek Day { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
    }
}
