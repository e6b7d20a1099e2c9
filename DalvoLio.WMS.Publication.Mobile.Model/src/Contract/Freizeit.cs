/*
 * A dated interval between two times of day as the web API sends it, with the CanBeMaintained
 * flag.
 */
using System;

namespace DalvoLio.WMS.Publication.WebApi.Contract.Freizeit
{
    public class EmployeeFreizeit
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public bool CanBeMaintained { get; set; }
    }
}
