/*
 * Time registration clock states; ClockedOut is 0, so it is the default.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.TimeRegistration
{
    public enum ClockStatus
    {
        ClockedOut,
        ClockedIn,
        OnBreak
    }
}
