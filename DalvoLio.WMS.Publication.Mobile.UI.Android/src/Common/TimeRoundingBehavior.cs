/*
 * Selects whether a time stays as is, is rounded earlier, or later.
 */
namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Common
{
    public enum TimeRoundingBehavior
    {
        NoRounding,
        Earlier,
        Later
    }
}
