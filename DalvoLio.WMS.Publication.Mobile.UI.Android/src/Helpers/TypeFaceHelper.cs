using Android.Content.Res;
using Android.Graphics;
using Java.Lang;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class TypeFaceHelper
    {
        /// <summary>
        /// Replaces one of Typeface's static default faces (for example "SERIF") by a font from
        /// the assets, so every view using that face shows the custom font.
        /// </summary>
        public static void OverrideTypeFace(AssetManager assets, string defaultFontNameToOverride, string customFontFileNameInAssets)
        {
            var customFontTypeface = Typeface.CreateFromAsset(assets, customFontFileNameInAssets);
            var defaultFontTypefaceField = Class.FromType(typeof(Typeface)).GetDeclaredField(defaultFontNameToOverride);
            defaultFontTypefaceField.Accessible = true;
            defaultFontTypefaceField.Set(null, customFontTypeface);
        }
    }
}
