/*
 * One change to a leave task's balance: its kind and its size as a TimeSpan.
 */
using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    public class LeaveBalanceMutation
    {
        public LeaveBalanceMutationType MutationType { get; set; }
        public TimeSpan Mutation { get; set; }
    }
}
