using System;
using System.Globalization;
using Android.Content;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class FormatHelper
    {
        /// <summary>
        /// Hours as H:mm followed by the hours postfix, or, for leave kept in days, the number of
        /// days followed by the days postfix. Example: 7.5 hours gives "7:30 hours".
        /// </summary>
        public static string FormatTimeSpanWithPostfix(TimeSpan timeSpan, Context context, bool isInDays)
        {
            if (isInDays)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0:0.##} {1}", timeSpan.TotalDays, context.GetString(Resource.String.postfix_days));
            }

            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", timeSpan.FormatTimeSpan(), context.GetString(Resource.String.postfix_hours));
        }
    }
}
