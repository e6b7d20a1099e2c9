using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Preferences;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using DalvoLio.WMS.Publication.Mobile.Model.Tests;
using WindowsAzure.Messaging;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The app-level jobs on the device: start, app info, sign-in with a deep link, the dashboard,
    /// deep links, the settings screen and push.
    /// </summary>
    [Collection("Device")]
    public class AppJobTests
    {
        private const string Dashboard = "[DashboardActivity]";
        private const string LogOn = "[UserLogOnActivity]";

        /// <summary>
        /// Read anew on each access, so it gives the token stored after sign-in, or an empty string
        /// while none is stored.
        /// </summary>
        private static string DeviceToken => AppSettings.SettingsManager.GetValueOrDefault("DeviceToken", "");

        /// <summary>
        /// SpinUntil returns false when the condition still fails after ten seconds, and the
        /// assertion then fails the test.
        /// </summary>
        private static void Wait(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)));

        [Fact]
        public async Task StartPostsTheAppInfo()
        {
            await using var session = await DeviceSession.StartAsync();

            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Starting and signing in must have posted exactly one device info to the store;
            // Assert.Single fails on zero or on two or more.
            var info = Assert.Single(session.Store.Employees[0].DeviceInfos);
            string Value(string name) => info.GetProperty(name).GetString();
            // The comparison is made as tuples, so a failure shows all three values together:
            // versionName must arrive as AppFunctionalVersion and versionCode as
            // AppTechnicalVersion.
            Assert.Equal(((string)manifest.Attribute(android + "versionName"), (string)manifest.Attribute(android + "versionCode"), "Android"),
                (Value("AppFunctionalVersion"), Value("AppTechnicalVersion"), Value("OperatingSystemName")));
            Assert.All(new[] { "Token", "AppName", "OperatingSystemVersion", "DeviceModel" }, name => Assert.False(string.IsNullOrWhiteSpace(Value(name)), name));
        }

        [Fact]
        public async Task DeepLinkOpenedBeforeSignInIsFollowedAfterIt()
        {
            await using var session = await DeviceSession.StartAsync(signIn: false);

            // A link opened while signed out keeps the log-on screen in front; the sign-in tap
            // that follows must land on the link's screen instead of the dashboard.
            Assert.StartsWith(LogOn, session.Do("open https://app.scheduling.example/leave-requests"));

            Assert.StartsWith("[LeaveActivity]", session.Do("tap btn_signin"));
        }

        [Fact]
        public async Task FreizeitTileIsShownWhereTheFeatureApplies()
        {
            // The features are cleared before the server starts, so the token and the data carry
            // none; the dashboard still opens, but without the Freizeit button.
            await using var session = await DeviceSession.StartAsync(store => store.Employees[0].Features.Clear());

            Assert.StartsWith(Dashboard, session.Screen);
            Assert.DoesNotContain("Button btn_freizeit", session.Screen);
        }

        [Fact]
        public async Task GeneralSubscriptionAloneGetsTheMultiplePartiesDialogWhichLogsOff()
        {
            // With only the General subscription, the dialog is already on the screen right after
            // the session's sign-in, and its positive button ends on the log-on screen.
            await using var session = await DeviceSession.StartAsync(store => store.Employees[0].Subscriptions = new() { "DalvoLio.WMS.Publication.General" });

            Assert.Contains("no longer allowed to use the app", session.Screen);

            Assert.StartsWith(LogOn, session.Do("dialog positive"));
        }

        [Fact]
        public async Task LogOffAsksAndEndsOnTheLogOnScreen()
        {
            await using var session = await DeviceSession.StartAsync();

            Assert.Contains("dialog: Do you want to log off?", session.Do("tap btn_log_off"));
            // Answering no closes the dialog without opening another one; the second log-off is
            // then confirmed with yes.
            Assert.DoesNotContain("dialog:", session.Do("dialog negative"));

            Assert.StartsWith(LogOn, session.Do("tap btn_log_off", "dialog positive"));
        }

        [Fact]
        public async Task FaqAndFeedbackLeaveTheAppForBrowserAndMail()
        {
            await using var session = await DeviceSession.StartAsync();

            Assert.Contains("[browser: https://www.support-portal.example/", session.Do("tap btn_faq"));
            session.Do("back");
            Assert.Contains("dialog: Do you want to send feedback by mail?", session.Do("tap btn_feedback"));

            var mail = session.Do("dialog positive");
            Assert.Contains("mail app: new mail to feedback@support-portal.example", mail);
            Assert.Contains("Device information:", mail);
        }

        [Fact]
        public async Task RenewalRefusedWith99998LogsOff()
        {
            // The stub answers this employee's renewal with status 400 and ErrorCode 99998; after
            // the session's sign-in tap, the app must be back on the log-on screen.
            await using var session = await DeviceSession.StartAsync(store => store.Employees[0].RefuseRenewal = true);

            Assert.StartsWith(LogOn, session.Screen);
        }

        [Fact]
        public async Task UnreachableServerShowsTheErrorDialog()
        {
            await using var session = await DeviceSession.StartAsync();
            // The /publication path of the refused address becomes /identity/, so the identity
            // endpoint stored below points at an address that refuses connections.
            var refused = ModelTestEnvironment.RefusedUrl().Replace("/publication", "/identity/");
            PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().PutString("RR.IdentityEndpoint", refused).Commit();

            // Back leaves the app and launch starts it again with the changed endpoint; the
            // dashboard stays on the screen, with the error dialog.
            var screen = session.Do("back", "launch");

            Assert.StartsWith(Dashboard, screen);
            Assert.Contains("The server cannot be reached", screen);
        }

        [Theory]
        [InlineData("schedule-overview", "[ScheduleOverviewActivity]")]
        [InlineData("leave-requests", "[LeaveActivity]")]
        [InlineData("availability", "[AvailabilityActivity]")]
        public async Task DeepLinkWhileSignedInOpensItsScreen(string path, string screen)
        {
            await using var session = await DeviceSession.StartAsync();

            Assert.StartsWith(screen, session.Do("open https://app.scheduling.example/" + path));
        }

        [Fact]
        public async Task SettingsScreenSetsTheEndpointOfTheNextSignIn()
        {
            await using var session = await DeviceSession.StartAsync(null, false, "RR.OverrideEnvironment=false", "RR.IdentityEndpoint=");

            Assert.StartsWith("[SettingsActivity]", session.Do("touch 1000 100", "touch 1000 100"));
            session.Do("check RR.OverrideEnvironment", "select RR.Environment 1", $"type RR.IdentityEndpoint {session.Url}/identity/", "back");

            Assert.StartsWith(Dashboard, session.Do("tap btn_signin"));
            Wait(() => NotificationHub.Registrations.ContainsKey(DeviceToken));
            // The first value of the token's first registration must contain "acceptance", which
            // follows from the environment selected above.
            Assert.Contains("acceptance", NotificationHub.Registrations[DeviceToken][0][0]);
        }

        [Fact]
        public async Task PushRegistrationInTheDeviceLanguageOnceAndUnregisteredAfterLogOff()
        {
            var culture = CultureInfo.CurrentCulture;
            // The culture is set before the session starts, so the registration is made in German.
            // It is restored in finally, because later tests share it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                await using var session = await DeviceSession.StartAsync();
                var token = DeviceToken;
                // The wait covers both the hub entry and the stored LastRegistrationDate, so the
                // single-registration check below runs only after registration has finished.
                Wait(() => NotificationHub.Registrations.ContainsKey(token) && AppSettings.SettingsManager.GetValueOrDefault("LastRegistrationDate", default(DateTime)) != default);
                var registration = Assert.Single(NotificationHub.Registrations[token]);
                Assert.Equal("urn:www-dalvoliowfm-com:user-id:RR01_1001", registration[3]);
                Assert.Contains("\"msg\":\"$(MessageGerman)\"", registration[2]);

                session.Do("tap btn_log_off", "dialog positive");
                // Log-off must remove the token's registration from the hub.
                Wait(() => !NotificationHub.Registrations.ContainsKey(token));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(7, null)]
        [InlineData(-140, "The schedule of week {0} is no longer available.")]
        public async Task NotificationOpensTheScheduleAtItsWeek(int days, string message)
        {
            await using var session = await DeviceSession.StartAsync();
            // With 7, the day falls in next week, which must open normally. With -140, it falls
            // twenty weeks back, for which the screen must show the message with that week's
            // number.
            var day = DateTime.Today.AddDays(days);
            var week = ISOWeek.GetWeekOfYear(day);

            // The push carries the ISO week and ISO year of that day, so the two stay consistent
            // around a year boundary.
            Assert.Contains("notification: ", session.Do($"push ScheduledWeekNumber={week} ScheduledYear={ISOWeek.GetYear(day)} msg=New"));
            var screen = session.Do("notification").Split('\n');

            Assert.Equal("[ScheduleOverviewActivity]", screen[0].Trim());
            if (message == null)
                Assert.Contains($"Wk {week}:", screen[Array.FindIndex(screen, l => l.EndsWith(" *")) + 1]);
            else
                Assert.Contains(string.Format(CultureInfo.InvariantCulture, message, week), string.Join("\n", screen));
        }
    }
}
