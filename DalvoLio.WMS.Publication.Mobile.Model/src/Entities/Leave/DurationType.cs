/*
 * Leave duration kinds; None has value 0, so it is the default.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    public enum DurationType
    {
        None,
        Partial,
        AllDay
    }
}
