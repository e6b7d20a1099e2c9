/*
 * Contract types that carry an employee's leave balance from the web API: a date it is based on,
 * an indicative figure and, per leave task, the old balance, its mutations and the total. Every
 * duration is a TimeSpan whether the task counts days or hours, so IsDays decides how to read it.
 */
using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance
{
    public enum LeaveBalanceMutationType
    {
        /// <summary>
        /// None is the enum's zero value, so a mutation whose type is never set or sent reads as
        /// None.
        /// </summary>
        None,
        Increase,
        ManualIncrease,
        ManualTransfer,
        Decrease,
        WaitDayIllness,
        ManualDecrease,
        ManualPaid,
        ExpiredLeave
    }

    public class LeaveBalanceMutation
    {
        public LeaveBalanceMutationType MutationType { get; set; }
        public TimeSpan Mutation { get; set; }
    }

    /// <summary>
    /// The balance of one leave task; IsDays tells that the durations count days, not hours.
    /// </summary>
    public class LeaveBalanceTask
    {
        public string Description { get; set; }
        public bool IsDays { get; set; }
        public TimeSpan OldBalance { get; set; }
        public TimeSpan TotalDuration { get; set; }
        public List<LeaveBalanceMutation> Mutations { get; set; }
    }

    public class IndicativeLeaveBalance
    {
        /// <summary>
        /// Plays the same role as LeaveBalanceTask.IsDays, here for Requested and ToBuildUp.
        /// </summary>
        public bool IsDays { get; set; }
        public TimeSpan Requested { get; set; }
        public TimeSpan ToBuildUp { get; set; }
        public DateTime TillDate { get; set; }
    }

    public class EmployeeLeaveBalance
    {
        public DateTime BasedOn { get; set; }
        public IndicativeLeaveBalance IndicativeLeaveBalance { get; set; }
        public List<LeaveBalanceTask> CurrentLeaveBalanceTasks { get; set; }
    }
}
