/*
 * Checks which identity endpoint the Android environment settings provider derives from three
 * shared preferences. Each case writes the preferences through one helper and reads back
 * PublicationIdentityEndpoint. A known environment name picks its endpoint and an unknown name
 * falls back to the production one. An explicit endpoint wins only when the override flag is set
 * and the value isn't blank.
 */
using Android.App;
using Android.Preferences;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    public class EnvironmentSettingsTests
    {
        private const string Production = "https://app.wfm-portal.example/identity/";

        private static string IdentityEndpoint(bool overrideEnvironment, string environment, string identityEndpoint)
        {
            // Clear drops keys left by earlier cases, and Commit writes synchronously, so the
            // provider built next reads exactly these values.
            PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit()
                .Clear()
                .PutBoolean("RR.OverrideEnvironment", overrideEnvironment)
                .PutString("RR.Environment", environment)
                .PutString("RR.IdentityEndpoint", identityEndpoint)
                .Commit();

            return new AndroidEnvironmentSettingsProvider().GetEnvironmentSettings().PublicationIdentityEndpoint;
        }

        /// <summary>
        /// Lower-case "acceptance" still matches, while "Acceptance2" is not a known name and gives
        /// the production endpoint.
        /// </summary>
        [Theory]
        [InlineData("acceptance", "https://app.gat.wfm-portal.example/identity/")]
        [InlineData("Test3", "https://app.test.wfm-portal.example/test3/identity/")]
        [InlineData("Perseus", "https://app.perseus.wfm-portal.example/identity/")]
        [InlineData("Acceptance2", Production)]
        public void EnvironmentIsChosenByName(string environment, string expected)
        {
            Assert.Equal(expected, IdentityEndpoint(true, environment, null));
        }

        [Theory]
        [InlineData(true, "http://localhost:5080/identity/", "http://localhost:5080/identity/")]
        [InlineData(true, " ", "https://app.gat.wfm-portal.example/identity/")]
        [InlineData(false, "http://localhost:5080/identity/", Production)]
        public void IdentityEndpointPreferenceCountsOnlyWithTheOverride(bool overrideEnvironment, string identityEndpoint, string expected)
        {
            Assert.Equal(expected, IdentityEndpoint(overrideEnvironment, "Acceptance", identityEndpoint));
        }
    }
}
