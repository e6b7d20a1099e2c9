namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule
{
    /// <summary>
    /// One of the employee's own shifts for which a replacement has been requested.
    /// </summary>
    public class RequestedReplacementShift : Shift
    {
        public RequestedReplacementShift()
        {
        }

        /// <summary>
        /// Copies the values of the shift being handed off; once asked for, it is not replaceable again.
        /// </summary>
        public RequestedReplacementShift(Shift shift)
        {
            StartTime = shift.StartTime;
            EndTime = shift.EndTime;
            IsPause = shift.IsPause;
            TaskId = shift.TaskId;
            TaskDescription = shift.TaskDescription;
            Department = shift.Department;
            DepartmentOrganizationLinkIdWorkedFor = shift.DepartmentOrganizationLinkIdWorkedFor;
            ShopOrganizationLinkIdWorkedFor = shift.ShopOrganizationLinkIdWorkedFor;
            ShopDescriptionWorkedFor = shift.ShopDescriptionWorkedFor;
        }

        public long ReplacementId { get; set; }
        public ReplacementRequestState RequestState { get; set; }
        public short Year { get; set; }
        public short Week { get; set; }
        public string RejectionReason { get; set; }

        public bool HasRejectionReason
        {
            get { return !string.IsNullOrWhiteSpace(RejectionReason); }
        }
    }
}
