/*
 * Android implementation of push notification registration against an Azure Notification Hub. Each
 * register or unregister call builds a short-lived hub from the current environment settings and
 * disposes it afterwards. The base PushNotificationManager decides when these calls happen and
 * runs them on background tasks. The Android payload template places the message and schedule
 * fields under a data object. Saving a device token also records the app's package version code.
 */
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Preferences;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using WindowsAzure.Messaging;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification
{
    public class AndroidPushNotificationManager : PushNotificationManager
    {
        private readonly Context _context;
        private readonly IEnvironmentSettingsProvider _environmentSettingsProvider;
        /// <summary>
        /// Settings key under which the package version code is stored whenever a device token is
        /// saved.
        /// </summary>
        private const string VersionKey = "VersionCode";
        public const string MESSAGE_KEY = "msg";

        public AndroidPushNotificationManager()
        {
            _context = Application.Context;
            _environmentSettingsProvider = new AndroidEnvironmentSettingsProvider();
        }

        /// <summary>
        /// A new hub is built for each call, so hub path and connection string always follow the
        /// currently selected environment.
        /// </summary>
        private NotificationHub InitializeNotificationHub()
        {
            var notificationHubSettings = _environmentSettingsProvider.GetEnvironmentSettings();
            return new NotificationHub(notificationHubSettings.AzureNotificationHubPath, notificationHubSettings.AzureNotificationHubConnectionString, _context);
        }

        /// <summary>
        /// Registers one template under the single tag; any exception from the hub reaches the
        /// caller, otherwise true is returned so the base class records the registration date.
        /// </summary>
        protected override bool Register(string deviceToken, string tag, string templateName, string templateToRegister, System.DateTime? templateExpiration)
        {
            using (var hub = this.InitializeNotificationHub())
            {
                hub.RegisterTemplate(deviceToken, templateName, templateToRegister, new[] { tag });
            }

            return true;
        }

        protected override bool UnregisterAll(string deviceToken)
        {
            using (var hub = this.InitializeNotificationHub())
            {
                hub.UnregisterAll(deviceToken);
            }

            return true;
        }

        public override string MessageKey { get { return MESSAGE_KEY; } }

        protected override string PlatformSpecificNotificationTemplate
        {
            get
            {
                // Braces are doubled to survive string.Format. With the arguments "msg",
                // "MessageEnglish", "ScheduledWeekNumber" and "ScheduledYear", it yields
                // {"data":{"msg":"$(MessageEnglish)",
                // "ScheduledWeekNumber":"$(ScheduledWeekNumber)",
                // "ScheduledYear":"$(ScheduledYear)"}}. Each $(...) is a template expression the
                // hub fills per notification.
                return "{{\"data\":{{" +
                        "\"{0}\":\"$({1})\", " +
                        "\"{2}\":\"$({2})\", " +
                        "\"{3}\":\"$({3})\"" +
                    "}}}}";
            }
        }

        /// <summary>
        /// The base call stores the token only when it changed, but the version code is written on
        /// every call.
        /// </summary>
        public override void SaveDeviceToken(string deviceToken)
        {
            base.SaveDeviceToken(deviceToken);
            AppSettings.SettingsManager.AddOrUpdateValue(VersionKey, this.GetPackageVersionCode());
        }

        public override void PrepareDeviceForNotification()
        {
        }

        /// <summary>
        /// Invariant culture keeps the stored digits independent of the device locale.
        /// </summary>
        private string GetPackageVersionCode()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString(CultureInfo.InvariantCulture);
        }
    }
}
