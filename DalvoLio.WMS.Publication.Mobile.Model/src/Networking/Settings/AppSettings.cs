/*
 * Shared access to the cross-platform settings store, plus a lookup that treats blank values as
 * missing.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings
{
    public static class AppSettings
    {
        public static ISettings SettingsManager => CrossSettings.Current;

        /// <summary>
        /// The value is read with an empty default; true only when it is non-blank, so whitespace
        /// counts as absent even though value still holds it.
        /// </summary>
        public static bool TryGetCustomValue(this ISettings settings, string key, out string value)
        {
            value = SettingsManager.GetValueOrDefault(key, string.Empty);

            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
