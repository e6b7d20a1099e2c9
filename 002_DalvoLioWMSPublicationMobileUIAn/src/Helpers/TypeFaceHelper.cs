using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Java.Lang;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class TypeFaceHelper
    {
        private const string TAG = "TypeFaceHelper";

        /// <summary>
        /// Replaces one of Typeface's static default faces (for example "SERIF") by a font from
        /// the assets, so every view using that face shows the custom font. A font that cannot be
        /// loaded leaves the default in place.
        /// </summary>
        public static void OverrideTypeFace(AssetManager assets, string defaultFontNameToOverride, string customFontFileNameInAssets)
        {
            try
            {
                var customFontTypeface = Typeface.CreateFromAsset(assets, customFontFileNameInAssets);
                var defaultFontTypefaceField = Class.FromType(typeof(Typeface)).GetDeclaredField(defaultFontNameToOverride);
                defaultFontTypefaceField.Accessible = true;
                defaultFontTypefaceField.Set(null, customFontTypeface);
            }
            catch (System.Exception e)
            {
                Log.Error(TAG, "Can not set custom font " + customFontFileNameInAssets + " instead of " + defaultFontNameToOverride + ": " + e.Message);
            }
        }
    }
}
