/*
 * Startup screen that prepares app-wide services and then hands off to either the dashboard or the
 * log-on screen. OnCreate asks Play services to update the security provider, and the result comes
 * back through the listener methods. It then starts analytics and crash reporting, creates the
 * notification channel, copies any schedule week from the launch intent into settings, launches
 * the next activity and finishes itself. The launch intent's data is passed on to the activity
 * that follows.
 */
using Android.App;
using Android.Content;
using Android.Gms.Security;
using Android.Media;
using Android.OS;
using Android.Util;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using static DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings.AppSettings;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities
{
    [Activity]
    public class MainActivity : BaseFragmentActivity<MainViewModel>, ProviderInstaller.IProviderInstallListener
    {
        private const string TAG = "MainActivity";
        public const string NOTIFICATION_CHANNEL_ID = "com.ralbevik.jobApp.notificationChannel";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Runs asynchronously; the outcome arrives at OnProviderInstalled or
            // OnProviderInstallFailed on this activity.
            ProviderInstaller.InstallIfNeededAsync(ApplicationContext, this);
            AppCenter.Start(new AndroidEnvironmentSettingsProvider().GetEnvironmentSettings().AppCenterAppSecretAndroid, typeof(Analytics), typeof(Crashes));

            ViewModel = new MainViewModel();

            CreateNotificationChannel();

            DetermineActivity();
            // Finish only marks the activity for closing, so PostAppInfo below still runs.
            Finish();

            ViewModel.PostAppInfo();
        }

        private void DetermineActivity()
        {
            // Notification fields are read only when the launch intent has extras; the choice of
            // screen below happens in every case.
            if (Intent != null && Intent.Extras != null)
            {
                DetermineNotificationModule();
            }

            // Login state alone picks the target screen.
            if (ViewModel.IsUserLoggedIn)
            {
                using (var intent = new Intent(this, typeof(DashboardActivity)))
                {
                    // Forwards the launching intent's data URI so the next screen receives the
                    // same data.
                    intent.SetData(Intent.Data);
                    StartActivity(intent);
                }
            }
            else
            {
                using (var intent = new Intent(this, typeof(UserLogOnActivity)))
                {
                    intent.SetData(Intent.Data);
                    StartActivity(intent);
                }
            }
        }

        private void DetermineNotificationModule()
        {
            // Week and year must both be present and not blank; otherwise nothing is written and
            // any values stored earlier stay as they are.
            if (Intent.HasExtra("ScheduledWeekNumber") && Intent.HasExtra("ScheduledYear"))
            {
                var scheduledWeekNumber = Intent.GetStringExtra("ScheduledWeekNumber");
                var scheduledYear = Intent.GetStringExtra("ScheduledYear");

                if (!string.IsNullOrWhiteSpace(scheduledWeekNumber) && !string.IsNullOrWhiteSpace(scheduledYear))
                {
                    SettingsManager.AddOrUpdateValue("ScheduledWeekNumber", scheduledWeekNumber);
                    SettingsManager.AddOrUpdateValue("ScheduledYear", scheduledYear);
                    // Marks the schedule overview as the module to open, next to the stored week
                    // and year.
                    SettingsManager.AddOrUpdateValue("NotificationModule", NotificationModule.ScheduleOverview.ToString());
                }
            }
        }

        private void CreateNotificationChannel()
        {
            Log.Debug(TAG, "Checking if we need to create a notification channel");

            // Notification channels exist only from Android O; on older versions the method only
            // logs the check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Get an audio attributes object for the stream that delivers notifications
                AudioAttributes audioAttributes = new AudioAttributes.Builder()
                    .SetContentType(AudioContentType.Sonification)
                    .SetUsage(AudioUsageKind.NotificationCommunicationDelayed)
                    .SetLegacyStreamType(Stream.Notification)
                    .SetFlags(AudioFlags.None)
                    .Build();

                Log.Debug(TAG, "Creating notification channel");

                string channelName = Resources.GetString(Resource.String.CHANEL_GENERAL);
                NotificationChannel notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, channelName, NotificationImportance.Default);
                notificationChannel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), audioAttributes);
                // Android reads this array as alternating off and on durations in milliseconds:
                // wait 200, vibrate 400, pause 100, vibrate 400.
                notificationChannel.SetVibrationPattern(new long[] { 200, 400, 100, 400 });
                notificationChannel.LightColor = ColorHelper.DalvoLioColor;
                notificationChannel.EnableLights(true);
                notificationChannel.EnableVibration(true);

                // Register the channel so that it appears to the user!
                NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
        }

        public void OnProviderInstallFailed(int errorCode, Intent recoveryIntent)
        {
            var googleApiAvailability = global::Android.Gms.Common.GoogleApiAvailability.Instance;
            // Only user-resolvable error codes are logged; other failure codes produce no log
            // entry.
            if (googleApiAvailability.IsUserResolvableError(errorCode))
            {
                Log.Error(TAG, "Could not update security provider - " + googleApiAvailability.GetErrorString(errorCode));
            }
        }

        public void OnProviderInstalled()
        {
            // Success, nothing to do
        }
    }
}
