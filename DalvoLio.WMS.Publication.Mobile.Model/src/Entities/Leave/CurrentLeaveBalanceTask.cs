using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    /// <summary>
    /// The balance of one leave task: its old balance, its mutations and the total.
    /// </summary>
    public class CurrentLeaveBalanceTask
    {
        public string Description { get; set; }
        public bool IsDays { get; set; }
        public TimeSpan OldBalance { get; set; }
        public TimeSpan TotalDuration { get; set; }
        public IEnumerable<LeaveBalanceMutation> Mutations { get; set; }
    }
}
