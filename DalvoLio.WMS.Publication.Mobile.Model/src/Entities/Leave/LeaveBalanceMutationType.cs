/*
 * Kinds of change to a leave balance; None is 0, the default value.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    public enum LeaveBalanceMutationType
    {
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
}
