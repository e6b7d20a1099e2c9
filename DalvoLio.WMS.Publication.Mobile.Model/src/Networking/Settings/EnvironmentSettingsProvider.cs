/*
 * Maps an environment name to a fixed set of endpoints and notification hub settings. The name
 * "Acceptance" selects the acceptance settings. Names starting with "Test", or equal to one of the
 * known test environments, get test settings built from the name. Every other name, including
 * "Production", falls through to production. Comparisons ignore case, and the name must be
 * non-null because its methods are called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings
{
    public abstract class EnvironmentSettingsProvider
    {
        /// <summary>
        /// Named test environments that do not start with "Test"; filled in the only constructor,
        /// so it is never null here.
        /// </summary>
        private readonly IList<string> _testEnvironments;

        protected EnvironmentSettings GetEnvironmentSettings(string environment)
        {
            // Checked first, so "acceptance" in any case never reaches the test rules.
            if (environment.Equals("Acceptance", StringComparison.OrdinalIgnoreCase))
            {
                return GetAcceptanceSettings();
            }

            // "TestX" matches by prefix and "athena" matches the list ignoring case, while
            // "Testing2" also matches by prefix. An unknown name such as "Staging" falls back to
            // production.
            if (environment.StartsWith("Test", StringComparison.OrdinalIgnoreCase) || _testEnvironments.Any(e => e.Equals(environment, StringComparison.OrdinalIgnoreCase)))
            {
                return GetTestSettings(environment);
            }

            return GetProductionSettings();
        }

        private EnvironmentSettings GetProductionSettings()
        {
            return new EnvironmentSettings
            {
                PublicationIdentityEndpoint = "https://app.wfm-portal.example/identity/",
                AzureNotificationHubConnectionString = "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_PRODUCTION_LISTEN_KEY",
                AzureNotificationHubPath = "dalvolio.production.notificationhub",
                AppCenterAppSecretAndroid = "YOUR_APPCENTER_ANDROID_SECRET",
                AppCenterAppSecretiOS = "YOUR_APPCENTER_IOS_SECRET",
            };
        }

        private EnvironmentSettings GetAcceptanceSettings()
        {
            return new EnvironmentSettings
            {
                PublicationIdentityEndpoint = "https://app.gat.wfm-portal.example/identity/",
                AzureNotificationHubConnectionString = "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_ACCEPTANCE_LISTEN_KEY",
                AzureNotificationHubPath = "dalvolio.acceptance.notificationhub",
                AppCenterAppSecretAndroid = "YOUR_APPCENTER_ANDROID_TEST_SECRET",
                AppCenterAppSecretiOS = "YOUR_APPCENTER_IOS_TEST_SECRET"
            };
        }

        private EnvironmentSettings GetTestSettings(string testEnvironment)
        {
            // Both endpoint forms use the lowercased name. A name containing "Test" becomes a path
            // segment under the shared test host, while a listed name such as "Athena" becomes
            // part of the host name. The hub and app secrets are the same for every test
            // environment.
            var testEndpoint = "https://app.test.wfm-portal.example/" + testEnvironment.ToLower() + "/identity/";
            var apolloEndpoint = "https://app." + testEnvironment.ToLower() + ".wfm-portal.example/identity/";

            return new EnvironmentSettings
            {
                PublicationIdentityEndpoint = (testEnvironment.Contains("Test", StringComparison.OrdinalIgnoreCase)) ? testEndpoint : apolloEndpoint,
                AzureNotificationHubConnectionString = "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_TEST_LISTEN_KEY",
                AzureNotificationHubPath = "dalvolio.test.notificationhub",
                AppCenterAppSecretAndroid = "YOUR_APPCENTER_ANDROID_TEST_SECRET",
                AppCenterAppSecretiOS = "YOUR_APPCENTER_IOS_TEST_SECRET"
            };
        }

        /// <summary>
        /// Seeds the list of named test environments checked by GetEnvironmentSettings.
        /// </summary>
        protected EnvironmentSettingsProvider()
        {
            _testEnvironments = new List<string>
            {
                "Apollo",
                "Artemis",
                "Athena",
                "Perseus"
            };
        }
    }
}
