/*
 * Holds a list of Freizeit entries; the list is null until assigned.
 */
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit
{
    public class FreizeitList
    {
        public List<Freizeit> EmployeeFreizeitList { get; set; }
    }
}
