/*
 * Approval state of a leave request; None is 0, the default.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    public enum RequestState
    {
        None,
        Pending,
        Disapproved,
        Approved
    }
}
