/*
 * Runs the leave screens of employee 1001 through the test device, checking the screen dumps, the
 * seeded server store and, in one test, the HTTP calls the app makes. Each test starts a
 * DeviceSession, sometimes changing the employee first (unit, tasks, subscriptions, requests),
 * then drives the balance tab, its details, the request list or the registration form with
 * session.Do commands. Calls records each finished HTTP request from the System.Net.Http activity
 * source while it lives, so a test can check that sending a request makes exactly one call.
 * Expected dates are formatted in the current culture to match the app.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using server::PublicationServer;
using Xunit;
using RequestState = server::DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest.RequestState;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The leave jobs of employee 1001 (leave in hours and one task in days; requests seeded around the
    /// current week): the balance tab and its details, the requests tab, and registering a request.
    /// </summary>
    [Collection("Device")]
    public class LeaveJobTests
    {
        /// <summary>
        /// Namespace prefix the subscription names carry.
        /// </summary>
        private const string Prefix = "DalvoLio.WMS.Publication.";

        /// <summary>The app's HTTP calls ("METHOD url") while alive.</summary>
        private sealed class Calls : IDisposable
        {
            /// <summary>
            /// Registered process-wide in the constructor, so calls from any code in the process
            /// are recorded until Dispose.
            /// </summary>
            private readonly ActivityListener _listener;

            /// <summary>
            /// Locked on write because activities can stop on other threads.
            /// </summary>
            public List<string> Seen { get; } = new List<string>();

            public Calls()
            {
                // Sampling with AllData makes the activities get created and keep their tags; each
                // stopped activity adds "METHOD url" from its standard HTTP tags.
                _listener = new ActivityListener
                {
                    ShouldListenTo = source => source.Name == "System.Net.Http",
                    Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
                    ActivityStopped = a => { lock (Seen) Seen.Add($"{a.GetTagItem("http.request.method")} {a.GetTagItem("url.full")}"); }
                };
                ActivitySource.AddActivityListener(_listener);
            }

            /// <summary>
            /// Stops recording; the test's using declaration ends it with the method.
            /// </summary>
            public void Dispose() => _listener.Dispose();
        }

        /// <summary>
        /// Short date pattern of the current UI culture.
        /// </summary>
        private static string Date(DateTime date) => string.Format(CultureInfo.CurrentUICulture, "{0:d}", date);

        [Fact]
        public async Task BalanceTabShowsHoursDaysIndicativeAndDetailsPerHoursTask()
        {
            await using var session = await DeviceSession.StartAsync();

            // Tab 0 is the balance tab; the leave screen opens on the requests tab.
            var screen = session.Do("tap btn_leave", "tap tabhost 0");
            // The balance in hours is 110 hours 48 minutes.
            Assert.Contains("TextView txtLeaveBalance \"110:48 hours\"", screen);
            Assert.Contains($"TextView txtBasedOn \"Based on {Date(Store.WeekStart)}\"", screen);
            Assert.Contains("TextView txtLeaveBalanceInDays \"11 days\"", screen);
            // Kept in days: requested from Monday on (half a day, then five weekdays) and the total without build-up.
            Assert.Contains("TextView txtRequestedLeave \"-5.5 days\"", screen);
            Assert.Contains("TextView txtTotalLeaveBalance \"5.5 days\"", screen);
            Assert.Contains($"TextView txtIndicativeTillDate \"Indicative balance until {Date(new DateTime(Store.WeekStart.Year, 12, 31))}\"", screen);
            // Leave kept in days shows no build-up row.
            Assert.DoesNotContain("buildUpRow", screen);

            // Row 1 of the details list is the "Extra leave" hours task.
            screen = session.Do("tap navigateToLeaveBalanceDetails", "tap currentLeaveBalanceDetails_listView 1");
            Assert.StartsWith("[LeaveBalanceDetailActivity]", screen);
            Assert.DoesNotContain("Seniority days", screen);
            // Lines are trimmed before comparing, so the dump's indentation does not count; the
            // mutations 24 + 8 + 4 - 6 add up to the task's 30:00 hours.
            Assert.Contains(string.Join("\n",
                "TextView textview_details_leave_balance_task \"Extra leave\"", "TextView textview_details_leave_balance_total \"30:00 hours\"", "row 2",
                "TextView textview_details_leave_balance_mutation_type \"Balance at start\"", "TextView textview_details_leave_balance_mutation \"24:00 hours\"", "row 3",
                "TextView textview_details_leave_balance_mutation_type \"Manual increase\"", "TextView textview_details_leave_balance_mutation \"8:00 hours\"", "row 4",
                "TextView textview_details_leave_balance_mutation_type \"Manual transfer\"", "TextView textview_details_leave_balance_mutation \"4:00 hours\"", "row 5",
                "TextView textview_details_leave_balance_mutation_type \"Expired\"", "TextView textview_details_leave_balance_mutation \"-6:00 hours\"",
                "TextView txtTotalBalance \"110:48 hours\""), string.Join("\n", screen.Split('\n').Select(l => l.Trim())));
        }

        /// <summary>
        /// In hours without day tasks, the build-up shows and the days row is hidden; with no tasks
        /// at all, the reason shows and the balance container is hidden.
        /// </summary>
        [Theory]
        [InlineData(false, "TextView txtToBuildUp \"", "daysRow")]
        [InlineData(true, "TextView txtLeaveBalanceUnavailableReason \"Your leave balance is not available.\"", "leaveBalance_mainContainer")]
        public async Task BalanceTabInHoursShowsBuildUpAndWithoutBalanceTheReason(bool noBalance, string shown, string hidden)
        {
            await using var session = await DeviceSession.StartAsync(store =>
            {
                var anna = store.Find(1001);
                anna.LeaveInDays = false;
                // With noBalance the predicate holds for every task, so all tasks are removed;
                // otherwise only the day tasks are.
                anna.LeaveTasks.RemoveAll(t => t.IsDays || noBalance);
            });

            var screen = session.Do("tap btn_leave", "tap tabhost 0");

            Assert.Contains(shown, screen);
            Assert.DoesNotContain(hidden, screen);
        }

        [Fact]
        public async Task RequestsAreListedOpenedAndAPendingOneDeleted()
        {
            await using var session = await DeviceSession.StartAsync();
            var requests = session.Store.Find(1001).LeaveRequests;

            // The "*" marks the tab that is selected on opening.
            var screen = session.Do("tap btn_leave");
            Assert.Contains("tab 1 \"Leave requests\" *", screen);
            // Each description is the text between the first pair of quotes on its line, in list
            // order.
            var descriptions = screen.Split('\n').Where(l => l.Contains("textview_details_leave_request_description")).Select(l => l.Split('"')[1]);
            Assert.Equal(new[] { "Autumn break", "No remark", "Concert", "Winter holiday", "Moving house" }, descriptions);
            Assert.Contains(" 09:00 - 13:00\"", screen);
            Assert.Contains("textview_details_leave_request_state \"Disapproved\"", screen);

            // Row 2 is "Concert", which carries a manager's remark.
            screen = session.Do("tap leave_request_listview 2");
            Assert.Contains("TextView TxtLeaveRequestDetailRemarksManager \"Stocktaking that week\"", screen);

            // A long tap on row 4, the pending "Moving house" request, shows its delete button.
            session.Do("back", "longtap leave_request_listview 4");
            screen = session.Do("tap imagebutton_details_leave_request_delete");
            Assert.DoesNotContain("Moving house", screen);
            Assert.DoesNotContain(requests, r => r.EmployeeRemarks == "Moving house");
        }

        /// <summary>
        /// With only one leave subscription besides General, the other tab is disabled; the add
        /// button and the empty prompt appear only with requests.
        /// </summary>
        [Theory]
        [InlineData("LeaveBalance", "tab 0 \"Leave balance\" *", "tab 1 \"Leave requests\" (disabled)")]
        [InlineData("LeaveRequest", "tab 0 \"Leave balance\" (disabled)", "tab 1 \"Leave requests\" *")]
        public async Task TabsFollowTheSubscriptionsAndNoRequestsShowThePrompt(string subscription, string balanceTab, string requestTab)
        {
            await using var session = await DeviceSession.StartAsync(store =>
            {
                store.Find(1001).Subscriptions = new List<string> { Prefix + "General", Prefix + subscription };
                // No requests, so the requests tab shows its prompt.
                store.Find(1001).LeaveRequests.Clear();
            });

            var screen = session.Do("tap btn_leave");

            Assert.Contains(balanceTab, screen);
            Assert.Contains(requestTab, screen);
            Assert.Equal(subscription == "LeaveRequest", screen.Contains("btnAddNewLeave"));
            Assert.Equal(subscription == "LeaveRequest", screen.Contains("TextView txtMessageToEmployee \"You have no leave requests yet.\""));
        }

        [Fact]
        public async Task RegistrationFromTheEarliestDateWithRoundedTimesComesBackWithoutAFetch()
        {
            await using var session = await DeviceSession.StartAsync();
            var anna = session.Store.Find(1001);
            var earliest = anna.EarliestLeaveRequestDate;

            var screen = session.Do("tap btn_leave", "tap btnAddNewLeave");
            // The date starts at the earliest allowed one, and no time fields show until the
            // whole-day switch is turned off.
            Assert.Contains($"TextView textViewDate \"{earliest.ToString("ddd dd-MM-yyyy", CultureInfo.CurrentCulture)}\"", screen);
            Assert.DoesNotContain("textViewTime", screen);
            // A day before the earliest is refused by the picker.
            Assert.Contains("! the picker offers no", session.Do("tap textViewDate 0", $"date {earliest.AddDays(-1):yyyy-MM-dd}"));
            session.Do($"date {earliest.AddDays(1):yyyy-MM-dd}", "tap textViewDate 1", $"date {earliest.AddDays(1):yyyy-MM-dd}");
            // Turning the switch shows the times; 09:07 rounds down to 09:00 as a start and 12:52
            // rounds up to 13:00 as an end.
            screen = session.Do("check switchWholeDay", "tap textViewTime 0", "time 09:07", "tap textViewTime 1", "time 12:52", "type edtNote Dentist");
            Assert.Contains("TextView textViewTime \"09:00\"", screen);
            Assert.Contains("TextView textViewTime \"13:00\"", screen);

            // Started just before sending, so only the send's calls are recorded.
            using var calls = new Calls();
            screen = session.Do("tap FrmRegistrationSendButton");

            Assert.StartsWith("[LeaveActivity]", screen);
            Assert.Contains("textview_details_leave_request_description \"Dentist\"", screen);
            // The POST is the only call, so the list is updated without fetching it again.
            Assert.StartsWith($"POST {session.Url}/publication/leaveRequest/", Assert.Single(calls.Seen));
            var sent = anna.LeaveRequests.Single(r => r.EmployeeRemarks == "Dentist");
            // Stored from 09:00 to 13:00 on the day after the earliest date, and still pending.
            Assert.Equal((earliest.AddDays(1).AddHours(9), earliest.AddDays(1).AddHours(13), RequestState.Pending), (sent.DateFrom, sent.DateUntil, sent.State));
        }

        [Fact]
        public async Task StartAfterEndShowsTheErrorAndCancelChangesNothing()
        {
            await using var session = await DeviceSession.StartAsync();
            var earliest = session.Store.Find(1001).EarliestLeaveRequestDate;

            // Only the start moves, to three days after the earliest, while the end stays on the
            // earliest date.
            var screen = session.Do("tap btn_leave", "tap btnAddNewLeave", "tap textViewDate 0", $"date {earliest.AddDays(3):yyyy-MM-dd}", "tap FrmRegistrationSendButton");
            Assert.Contains("dialog: Something went wrong | The start of the leave must be before its end.", screen);

            // After the dialog, cancelling returns to the list and the five seeded requests stay.
            screen = session.Do("dialog positive", "tap FrmRegistrationCancelButton");
            Assert.StartsWith("[LeaveActivity]", screen);
            Assert.Equal(5, session.Store.Find(1001).LeaveRequests.Count);
        }
    }
}
