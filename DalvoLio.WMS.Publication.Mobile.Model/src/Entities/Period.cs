using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities
{
    /// <summary>
    /// One ISO week: its number, its ISO year and the dates it runs from and until.
    /// </summary>
    public class Period
    {
        public byte WeekNumber { get; set; }
        public short Year { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateUntil { get; set; }
    }
}
