using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability
{
    /// <summary>
    /// Strongly typed object that holds the availabilities of a user for a specified week.
    /// </summary>
    public class WeekAvailabilities
    {
        /// <summary>
        /// May be null when nothing sets it; readers should check before iterating.
        /// </summary>
        public List<Availability> Availabilities { get; set; }
    }
}
