/*
 * Replacement request states; Requested is 0, so it is the default.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule
{
    public enum ReplacementRequestState
    {
        Requested,
        Pending,
        Rejected,
        Accepted
    }
}
