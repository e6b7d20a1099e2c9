using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.WebApi.Contract.Replacement
{
    public enum ReplacementState
    {
        Requested,
        Pending,
        Rejected,
        Accepted
    }

    public enum ReplacementResponseState
    {
        NotResponded,
        Accepted,
        Refused
    }

    /// <summary>
    /// A shift the employee asks to hand off; Date plus the times and the task identify it.
    /// </summary>
    public class EmployeeReplacementShift
    {
        public DateTime Date { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public long TaskId { get; set; }
        public long DepartmentOrganizationLinkId { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// A hand-off the employee has asked for, with its state.
    /// </summary>
    public class EmployeeRequestedReplacementShift : EmployeeReplacementShift
    {
        public long Id { get; set; }
        public ReplacementState State { get; set; }
        public string RejectionReason { get; set; }
    }

    /// <summary>
    /// A colleague's shift that the employee may take over.
    /// </summary>
    public class EmployeeReplacementShiftDetail : EmployeeReplacementShift
    {
        public long Id { get; set; }
        public short Year { get; set; }
        public short Week { get; set; }
        public string TaskDescription { get; set; }
        public string DepartmentName { get; set; }
        public string ShopName { get; set; }
        public string EmployeeName { get; set; }
        public ReplacementState State { get; set; }
        public ReplacementResponseState ResponseState { get; set; }
    }

    public class EmployeeReplacement
    {
        public long ReplacementTaskId { get; set; }
        public int ReplacementRequestHours { get; set; }
        public List<EmployeeRequestedReplacementShift> RequestedShifts { get; set; }
        public List<EmployeeReplacementShiftDetail> EligibleShifts { get; set; }
    }
}
