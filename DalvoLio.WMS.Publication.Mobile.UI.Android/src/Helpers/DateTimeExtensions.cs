using System;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The month as Android's pickers count it, from 0 for January.
        /// </summary>
        public static int GetMonth(this DateTime dateTime)
        {
            return dateTime.Month - 1;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, reading an unspecified date as local time, as the
        /// pickers' MinDate and MaxDate take it.
        /// </summary>
        public static long GetEpochMilliseconds(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
        }
    }
}
