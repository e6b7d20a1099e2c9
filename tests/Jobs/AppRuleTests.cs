/*
 * Drives the dashboard's token renewal, the Android push registration and the device info cache
 * against the test device and its stored settings. RenewAsync seeds a device session with the
 * given subscriptions, stores a notification module setting, then runs the dashboard's renewal and
 * reports whether the user stayed valid. The push tests sign in with a fresh device token, run
 * RegisterForNotification through RegisterAndWait so any background work it starts has ended, then
 * inspect NotificationHub.Registrations and the last registration date.
 * AppSettings.SettingsManager and NotificationHub.Registrations are shared by all tests, so each
 * test keeps its own unique token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Phone;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Device;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Tests;
using WindowsAzure.Messaging;
using Xamarin.Auth;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The rules under the app-level jobs: features and the notification target from the renewal,
    /// the push registration's interval, token change and unregistering, and the device info cache.
    /// </summary>
    [Collection("Device")]
    public class AppRuleTests
    {
        /// <summary>
        /// Setting key holding the last registration date; the registration tests seed it, and the
        /// unregister test expects it reset to default.
        /// </summary>
        private const string LastRegistrationDateKey = "LastRegistrationDate";

        /// <summary>Renews the token of employee 1001 with these subscriptions, after storing the notification module.</summary>
        private static async Task<(DashboardViewModel ViewModel, bool Valid)> RenewAsync(string subscriptions, string notificationModule = "None")
        {
            // Each space-separated name gets the namespace prefix, so "LeaveBalance" becomes
            // "DalvoLio.WMS.Publication.LeaveBalance", and an empty string gives an empty list.
            await using var session = await DeviceSession.StartAsync(store => store.Employees[0].Subscriptions =
                subscriptions.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => "DalvoLio.WMS.Publication." + s).ToList());
            // Written before the view model exists so that the renewal finds it.
            AppSettings.SettingsManager.AddOrUpdateValue("NotificationModule", notificationModule);
            var viewModel = new DashboardViewModel();
            var valid = true;
            // The lambda captures the local, so the returned tuple shows whether the event fired
            // during the renewal.
            viewModel.UserNoLongerValid += (sender, e) => valid = false;
            UiThread.Instance.Run(viewModel.RenewAccessToken, TimeSpan.FromSeconds(30));
            return (viewModel, valid);
        }

        /// <summary>
        /// A leave subscription gives the Leave feature and keeps the user; no subscriptions give
        /// None and raise UserNoLongerValid.
        /// </summary>
        [Theory]
        [InlineData("LeaveBalance", Features.Leave, true)]
        [InlineData("", Features.None, false)]
        public async Task SubscriptionsGiveTheEnabledFeatures(string subscriptions, Features features, bool valid)
        {
            var renewal = await RenewAsync(subscriptions);

            Assert.Equal((features, valid), (renewal.ViewModel.EnabledFeatures, renewal.Valid));
        }

        /// <summary>
        /// The stored name is matched regardless of case ("workedhoursoverview" gives
        /// WorkedHoursOverview), and it gives None when its own subscription is missing.
        /// </summary>
        [Theory]
        [InlineData("ScheduleOverviewAdapter", "ScheduleOverview", NotificationModule.ScheduleOverview)]
        [InlineData("WorkedHours", "workedhoursoverview", NotificationModule.WorkedHoursOverview)]
        [InlineData("LeaveBalance", "ScheduleOverview", NotificationModule.None)]
        public async Task NotificationModuleIsReadOnceAndHonouredOnlyWhenItsModuleIsEnabled(string subscriptions, string stored, NotificationModule module)
        {
            var renewal = await RenewAsync(subscriptions, stored);

            Assert.Equal(module, renewal.ViewModel.NotificationModule);
            // Getting the fallback back means the renewal removed the setting after reading it.
            Assert.Equal("gone", AppSettings.SettingsManager.GetValueOrDefault("NotificationModule", "gone"));
        }

        private static string SignInWithNewDeviceToken(AndroidPushNotificationManager manager)
        {
            ModelTestEnvironment.Start();
            // An earlier test's registration still running in the background would set the date.
            SpinWait.SpinUntil(() => ThreadPool.PendingWorkItemCount == 0, TimeSpan.FromSeconds(5));
            // One hour ahead, so the signed-in token is still valid when registration reads it.
            var expiry = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            // The doubled braces are literal braces in the interpolated JSON claims.
            var token = ModelTestEnvironment.CreateToken($"{{\"employee_id\":12,\"client_code\":\"C7\",\"exp\":{expiry}}}");
            new UserAccount { Account = new Account("", new Dictionary<string, string> { { "access_token", token } }) }.Save();
            // A new GUID per call keeps this token apart from registrations that other tests left
            // in the shared hub.
            var deviceToken = "rule-token-" + Guid.NewGuid().ToString("N");
            manager.SaveDeviceToken(deviceToken);
            return deviceToken;
        }

        /// <summary>
        /// Calls RegisterForNotification and waits until the background registration it may start has ended:
        /// the manager starts that work on the current task scheduler.
        /// </summary>
        private static void RegisterAndWait(AndroidPushNotificationManager manager)
        {
            // Running on the pair's concurrent scheduler makes it TaskScheduler.Current, so tasks
            // the manager starts there are queued on the pair too.
            var schedulers = new ConcurrentExclusiveSchedulerPair();
            Task.Factory.StartNew(manager.RegisterForNotification, CancellationToken.None, TaskCreationOptions.None, schedulers.ConcurrentScheduler).Wait();
            // Complete lets Completion finish only after every task already queued on the pair has
            // run, including the background registration.
            schedulers.Complete();
            schedulers.Completion.Wait();
        }

        /// <summary>
        /// With no date (default DateTime) or one 7.1 days old, the device registers; at 6.9 days
        /// it is still inside the seven-day interval and does not.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData(6.9, false)]
        [InlineData(7.1, true)]
        public void RegistrationIsRequiredWithoutOneInTheLastSevenDays(double? daysAgo, bool registers)
        {
            var manager = new AndroidPushNotificationManager();
            var deviceToken = SignInWithNewDeviceToken(manager);
            // Local time, counted back by the given fraction of days.
            AppSettings.SettingsManager.AddOrUpdateValue(LastRegistrationDateKey, daysAgo.HasValue ? DateTime.Now.AddDays(-daysAgo.Value) : default(DateTime));

            RegisterAndWait(manager);

            Assert.Equal(registers, NotificationHub.Registrations.ContainsKey(deviceToken));
        }

        /// <summary>
        /// Saving a different token registers it at once even inside the interval, while saving the
        /// same token adds nothing.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ChangedTokenRegistersAgainAtOnce(bool sameToken, bool registers)
        {
            var manager = new AndroidPushNotificationManager();
            var deviceToken = SignInWithNewDeviceToken(manager);
            RegisterAndWait(manager);

            manager.SaveDeviceToken(sameToken ? deviceToken : deviceToken + "-new");
            RegisterAndWait(manager);

            // The StartsWith filter counts the original key and its "-new" key together, so a
            // re-registration gives 2 and none gives 1.
            Assert.Equal(registers ? 2 : 1, NotificationHub.Registrations.Where(r => r.Key.StartsWith(deviceToken, StringComparison.Ordinal)).Sum(r => r.Value.Count));
        }

        [Fact]
        public void UnregisterRemovesTheRegistrationAndItsDate()
        {
            var manager = new AndroidPushNotificationManager();
            var deviceToken = SignInWithNewDeviceToken(manager);
            RegisterAndWait(manager);
            Assert.True(NotificationHub.Registrations.ContainsKey(deviceToken));

            manager.UnregisterAll();

            // Unregistering finishes in the background, so this polls for up to ten seconds; the
            // DateTime.Now fallback differs from default, so matching default means the date was
            // reset.
            Assert.True(SpinWait.SpinUntil(() => !NotificationHub.Registrations.ContainsKey(deviceToken) &&
                AppSettings.SettingsManager.GetValueOrDefault(LastRegistrationDateKey, DateTime.Now) == default, TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// Counts reads of the device model; every other value is fixed.
        /// </summary>
        private class CountingDeviceInfoService : DeviceInfoService
        {
            public string Model { get; set; }
            public int Reads { get; private set; }

            protected override string RetrieveDeviceModel()
            {
                Reads++;
                return Model;
            }

            protected override string RetrieveAppFunctionalVersion() => "1.0";
            protected override string RetrieveAppTechnicalVersion() => "10";
            protected override string RetrieveOperatingSystemVersion() => "10";
            protected override string RetrieveAppName() => "App";
            protected override string RetrieveOperatingSystemName() => "Android";
        }

        /// <summary>
        /// A real model is read once and then served from the cache; a blank one is not cached, so
        /// the second call reads it again.
        /// </summary>
        [Theory]
        [InlineData("Pixel", 1)]
        [InlineData(" ", 2)]
        public void DeviceInfoIsCachedUnlessBlank(string model, int reads)
        {
            ModelTestEnvironment.Start();
            var service = new CountingDeviceInfoService { Model = model };
            // Clears any cached info so that the first call has to read.
            service.Invalidate();

            service.RetrieveDeviceInfo();
            var info = service.RetrieveDeviceInfo();

            Assert.Equal((model, reads), (info.DeviceModel, service.Reads));
        }
    }
}
