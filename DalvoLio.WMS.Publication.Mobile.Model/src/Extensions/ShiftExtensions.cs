using System.Globalization;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;

namespace DalvoLio.WMS.Publication.Mobile.Model.Extensions
{
    public static class ShiftExtensions
    {
        /// <summary>
        /// Returns the full date followed by the times, e.g. "Monday, 14 December 2026 08:00 - 12:00".
        /// </summary>
        public static string GetLongDisplayText(this Shift shift)
        {
            return string.Format(CultureInfo.CurrentCulture, AppResource.WeekDayFormat, shift.StartTime) + " " + shift.GetDisplayText();
        }
    }
}
