using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// Tests through the device share the phone's static state (as on a phone) and run one at a time.
    /// </summary>
    [CollectionDefinition("Device", DisableParallelization = true)]
    public class DeviceCollection
    {
        /// <summary>
        /// Loads the app before any test runs, so that DependencyService, which scans the loaded
        /// assemblies once, finds the app's implementations whichever test asks first.
        /// </summary>
        [ModuleInitializer]
        internal static void LoadApp() => _ = typeof(DalvoLio.WMS.Publication.Mobile.UI.Android.Resource).Assembly;
    }

    /// <summary>
    /// The start and sign-in job: the app started from its launcher signs in against the stand-in
    /// identity server and the dashboard enables the tiles of the token's subscriptions.
    /// </summary>
    [Collection("Device")]
    public class SignInTests
    {
        private const string Prefix = "DalvoLio.WMS.Publication.";

        private static readonly string[] Tiles =
        {
            "btn_schedule_overview", "btn_leave", "btn_schoolschedule", "btn_availability", "btn_workedHours", "btn_time_registration"
        };

        [Theory]
        [InlineData("General LeaveRequest SchoolSchedule Availability WorkedHours TimeRegistration", "btn_leave btn_schoolschedule btn_availability btn_workedHours btn_time_registration")]
        public async Task SignInEnablesTheTilesOfTheSubscriptions(string subscriptions, string enabledTiles)
        {
            await using var session = await DeviceSession.StartAsync(store =>
                store.Employees[0].Subscriptions = subscriptions.Split(' ').Select(s => Prefix + s).ToList(), signIn: false);
            Assert.True(session.Screen.StartsWith("[UserLogOnActivity]"), session.Screen);

            var dashboard = session.Do("tap btn_signin").Split('\n');

            Assert.Equal("[DashboardActivity]", dashboard[0].Trim());
            foreach (var tile in Tiles)
            {
                var line = dashboard.Single(l => l.Contains(" " + tile + " "));
                Assert.True(enabledTiles.Split(' ').Contains(tile) != line.Contains("(disabled)"), line);
            }
        }
    }
}
