/*
 * Contract types for leave requests exchanged with the web API: the employee's existing requests
 * with their states and remarks, and the registration sent for a new one. A registration carries
 * only dates, a duration type and the employee's remarks; the mutation id, state and manager
 * remarks appear only on existing requests.
 */
using System;
using System.Collections.Generic;

namespace DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest
{
    public enum DurationType
    {
        /// <summary>
        /// None is the zero value, so a registration whose DurationType is never set goes out as
        /// None.
        /// </summary>
        None,
        ActiveTime,
        AllDay
    }

    public enum RequestState
    {
        None,
        Pending,
        Disapproved,
        Approved
    }

    public class LeaveRequestDetail
    {
        /// <summary>
        /// Nullable, so a request may arrive without a mutation id.
        /// </summary>
        public long? MutationId { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateUntil { get; set; }
        public DurationType DurationType { get; set; }
        public RequestState State { get; set; }
        public bool IsMutatable { get; set; }
        public string EmployeeRemarks { get; set; }
        public string ManagerRemarks { get; set; }
    }

    /// <summary>
    /// The employee's leave requests and the first date a new one may start.
    /// </summary>
    public class EmployeeLeaveRequest
    {
        public List<LeaveRequestDetail> LeaveRequestDetails { get; set; }
        public DateTime EarliestLeaveRequestDate { get; set; }
    }

    public class LeaveRequestRegistration
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateUntil { get; set; }
        public DurationType DurationType { get; set; }
        public string EmployeeRemarks { get; set; }
    }
}
