using System;

namespace DalvoLio.WMS.Publication.WebApi.Contract
{
    /// <summary>
    /// One ISO week as the publication web API sends it.
    /// </summary>
    public class Period
    {
        public byte WeekNumber { get; set; }
        public short Year { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateUntil { get; set; }
    }
}
