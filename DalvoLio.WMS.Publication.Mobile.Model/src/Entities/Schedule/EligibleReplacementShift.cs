/*
 * A colleague's shift offered for takeover, with the request's state, whether this employee has
 * answered, and the year and week it falls in.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule
{
    /// <summary>
    /// A colleague's shift that the employee may take over.
    /// </summary>
    public class EligibleReplacementShift : Shift
    {
        public long ReplacementId { get; set; }
        public string RequesterEmployeeName { get; set; }
        public ReplacementRequestState RequestState { get; set; }
        public ReplacementResponseState ResponseState { get; set; }
        public short Year { get; set; }
        public short Week { get; set; }

        /// <summary>
        /// Accepted and Refused both count as having responded; only NotResponded does not.
        /// </summary>
        public bool HasResponded
        {
            get { return ResponseState != ReplacementResponseState.NotResponded; }
        }
    }
}
