/*
 * Leave option chosen by default; None is 0, the enum default.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    public enum LeaveDefaultSelection
    {
        None,
        LeaveBalance,
        LeaveRequest
    }
}
