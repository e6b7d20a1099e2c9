// The server project compiles the contract types too, so the tests reference it under the alias "server".
extern alias server;

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using server::PublicationServer;
using Xunit;
using Phone = global::Device.Phone;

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
        [InlineData("General ScheduleOverviewAdapter LeaveBalance", "btn_schedule_overview btn_leave")]
        [InlineData("General LeaveRequest SchoolSchedule Availability WorkedHours TimeRegistration", "btn_leave btn_schoolschedule btn_availability btn_workedHours btn_time_registration")]
        public async Task SignInEnablesTheTilesOfTheSubscriptions(string subscriptions, string enabledTiles)
        {
            var server = PublicationServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            var employee = server.Services.GetRequiredService<Store>().Employees[0];
            employee.Subscriptions = subscriptions.Split(' ').Select(s => Prefix + s).ToList();
            await server.StartAsync();
            try
            {
                var phone = new Phone();
                var start = phone.Start("RR.OverrideEnvironment=true", $"RR.IdentityEndpoint={server.Urls.First()}/identity/");
                Assert.True(start.StartsWith("[UserLogOnActivity]"), start);

                var dashboard = phone.Execute("tap btn_signin").Split('\n');

                Assert.Equal("[DashboardActivity]", dashboard[0].Trim());
                foreach (var tile in Tiles)
                {
                    var line = dashboard.Single(l => l.Contains(" " + tile + " "));
                    Assert.True(enabledTiles.Split(' ').Contains(tile) != line.Contains("(disabled)"), line);
                }
            }
            finally
            {
                await server.StopAsync();
            }
        }
    }
}
