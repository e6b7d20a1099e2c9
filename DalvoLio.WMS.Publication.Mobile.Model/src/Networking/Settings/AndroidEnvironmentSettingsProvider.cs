/*
 * Chooses the environment settings on Android from the default shared preferences. Unless the
 * override flag is set, production is used. With the flag set, the stored environment name
 * (default "Production") selects the settings, and a non-blank stored identity endpoint replaces
 * the one chosen.
 */
using Android.App;
using Android.Preferences;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings
{
    public class AndroidEnvironmentSettingsProvider : EnvironmentSettingsProvider, IEnvironmentSettingsProvider
    {
        public EnvironmentSettings GetEnvironmentSettings()
        {
            var androidSettings = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            var isUsingEnvironmentSettings = androidSettings.GetBoolean("RR.OverrideEnvironment", false);
            var environment = (isUsingEnvironmentSettings)
                             ? androidSettings.GetString("RR.Environment", "Production")
                             : "Production";

            var settings = GetEnvironmentSettings(environment);
            // The endpoint override applies only with the override flag on; a blank preference
            // leaves the environment's own endpoint in place.
            var identityEndpoint = androidSettings.GetString("RR.IdentityEndpoint", null);
            if (isUsingEnvironmentSettings && !string.IsNullOrWhiteSpace(identityEndpoint))
                settings.PublicationIdentityEndpoint = identityEndpoint;
            return settings;
        }
    }
}
