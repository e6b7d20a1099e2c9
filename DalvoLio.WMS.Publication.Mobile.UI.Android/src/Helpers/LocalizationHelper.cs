using System;
using System.Collections.Generic;
using Android.Content;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// The text of each enum value from the string named {EnumType}_{Value}, for example
        /// RequestState_Approved.
        /// </summary>
        public static Dictionary<T, string> GetLocalizedStrings<T>(Context context) where T : struct, Enum
        {
            var localizedStrings = new Dictionary<T, string>();
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                var field = typeof(Resource.String).GetField(typeof(T).Name + "_" + value);
                localizedStrings[value] = context.GetString((int)field.GetValue(null));
            }

            return localizedStrings;
        }
    }
}
