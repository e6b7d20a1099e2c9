using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Total hours and minutes, for example 1 day 2 hours 5 minutes gives "26:05" and minus 30
        /// minutes gives "-0:30".
        /// </summary>
        public static string FormatTimeSpan(this TimeSpan timeSpan)
        {
            var duration = timeSpan.Duration();
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:00}", timeSpan < TimeSpan.Zero ? "-" : string.Empty, (int)duration.TotalHours, duration.Minutes);
        }
    }
}
