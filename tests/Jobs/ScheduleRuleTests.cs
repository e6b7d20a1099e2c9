/*
 * Exercises ScheduleOverviewViewModel directly while a device session's server answers its calls:
 * which week is chosen by default, which shifts can be offered for replacement, how replacement
 * requests are merged in, and how a notified week read from settings is used once. Each test seeds
 * week +3 or replaces the shifts entirely, creates the view model, runs its loading methods on the
 * UI thread through Run, and then reads its properties. Shift builds contract shifts with task 3
 * and shop 10 by default, so only the parameter a test changes sets a shift apart.
 */
extern alias server;

using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Phone;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Tests;
using server::PublicationServer;
using Xunit;
using ServerShift = server::DalvoLio.WMS.Publication.WebApi.Contract.Schedule.Shift;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The schedule view model's rules, against the stand-in server with employee 1001 (shop 10, replacement
    /// task 3) signed in on the device.
    /// </summary>
    [Collection("Device")]
    public class ScheduleRuleTests
    {
        /// <summary>Week +3 is empty in the data file; the tests fill it.</summary>
        private static readonly DateTime Monday = Store.WeekStart.AddDays(21);

        /// <summary>
        /// Days count from Monday of week +3; hours are doubles, so 10.25 means 10:15. The
        /// department is fixed at 100.
        /// </summary>
        private static ServerShift Shift(int day, double from, double until, long task = 3, long shop = 10, bool pause = false) => new ServerShift
        {
            StartTime = Monday.AddDays(day).AddHours(from),
            EndTime = Monday.AddDays(day).AddHours(until),
            IsPause = pause,
            TaskId = task,
            DepartmentOrganizationLinkIdWorkedFor = 100,
            ShopOrganizationLinkIdWorkedFor = shop
        };

        /// <summary>
        /// The view model's loading is run on the app's UI thread, waiting at most 30 seconds.
        /// </summary>
        private static void Run(Action action) => UiThread.Instance.Run(action, TimeSpan.FromSeconds(30));

        /// <summary>
        /// Each call makes a fresh view model, so repeated loads start without earlier state.
        /// </summary>
        private static ScheduleOverviewViewModel LoadWeeks()
        {
            var viewModel = new ScheduleOverviewViewModel();
            Run(viewModel.GetAvailableSchedules);
            return viewModel;
        }

        /// <summary>
        /// Weeks are offsets from the current week. The default is the current week if present,
        /// else the first later one, and none when only past weeks exist.
        /// </summary>
        [Theory]
        [InlineData("-1 0 1", 0)]
        [InlineData("-2 -1 1 2", 1)]
        [InlineData("-2 -1", null)]
        public async Task DefaultWeekIsTheCurrentElseTheFirstFuture(string weeks, int? defaultWeek)
        {
            await using var session = await DeviceSession.StartAsync(store =>
            {
                var shifts = store.Find(1001).Shifts;
                shifts.Clear();
                // 7 * (w - 3) days from Monday of week +3 is Monday of week w; for "-1" that is
                // -28 days, WeekStart - 7.
                shifts.AddRange(weeks.Split(' ').Select(w => Shift(7 * (int.Parse(w) - 3), 8, 12)));
            });

            var viewModel = LoadWeeks();

            Assert.Equal(defaultWeek.HasValue, viewModel.HasDefaultPeriod);
            // DefaultPeriod.DateFrom must be that week's Monday, or null when there is no default.
            Assert.Equal(defaultWeek.HasValue ? Store.WeekStart.AddDays(7 * defaultWeek.Value) : (DateTime?)null, viewModel.DefaultPeriod?.DateFrom);
        }

        [Fact]
        public async Task WeekMarksReplaceableShiftsAndMergesRequests()
        {
            await using var session = await DeviceSession.StartAsync(store =>
            {
                var anna = store.Find(1001);
                var ben = store.Find(1002);
                var tooSoon = Shift(0, 8, 12);
                var requested = Shift(2, 8, 12);
                var colleagues = Shift(3, 8, 12);
                // The limit falls between Monday's two shifts.
                anna.ReplacementRequestHours = (int)Math.Ceiling((tooSoon.StartTime - DateTime.Now).TotalHours) + 1;
                // The two pauses, 10:00-10:15 and 11:00-11:30, are not listed among Shifts (six
                // entries) but add up to 45 minutes.
                anna.Shifts.AddRange(new[] { tooSoon, Shift(0, 10, 10.25, pause: true), Shift(0, 11, 11.5, pause: true), Shift(0, 14, 18), Shift(1, 8, 12, task: 4), Shift(1, 13, 17, shop: 20), requested });
                ben.Shifts.Add(colleagues);
                // The employee's own Wednesday request, already given a rejection reason.
                store.Replacements.Add(new Store.Replacement { Id = store.NextId(), Requester = anna, Shift = requested, RejectionReason = "Busy" });
                store.Replacements.Add(new Store.Replacement { Id = store.NextId(), Requester = ben, Shift = colleagues });
            });
            var viewModel = LoadWeeks();
            // The period whose Monday is week +3.
            var week = viewModel.AvailablePeriods.Single(p => p.DateFrom == Monday);

            // The schedule is fetched by ISO year and week number.
            Run(() => viewModel.GetSchedule(week.Year, week.WeekNumber));

            // Too soon, after the limit, another task, another shop, asked for, a colleague's.
            Assert.Equal(
                new[] { (0, false), (0, true), (1, false), (1, false), (2, false), (3, false) },
                viewModel.Shifts.Select(s => ((s.StartTime - Monday).Days, s.IsReplaceable)));
            // The own requested shift becomes a RequestedReplacementShift with state Requested and
            // the stored rejection reason.
            var request = Assert.IsType<RequestedReplacementShift>(viewModel.Shifts[4]);
            Assert.Equal((ReplacementRequestState.Requested, "Busy"), (request.RequestState, request.RejectionReason));
            // The colleague's shift becomes eligible, carrying the last replacement's id and the
            // requester's name.
            var eligible = Assert.IsType<EligibleReplacementShift>(viewModel.Shifts[5]);
            Assert.Equal((session.Store.Replacements.Last().Id, "Ben Okafor"), (eligible.ReplacementId, eligible.RequesterEmployeeName));
            // 15 + 30 minutes of pause on Monday; Tuesday has none.
            Assert.Equal(TimeSpan.FromMinutes(45), viewModel.GetPauseDurationByDay(Monday));
            Assert.Equal(TimeSpan.Zero, viewModel.GetPauseDurationByDay(Monday.AddDays(1)));
        }

        /// <summary>
        /// Offset 1 lies inside the data file's weeks, offset 10 outside.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(10, false)]
        public async Task NotifiedWeekIsTakenOnceAndStandsAloneWhenAbsent(int offset, bool inSchedule)
        {
            await using var session = await DeviceSession.StartAsync();
            var notified = Store.WeekStart.AddDays(7 * offset);
            // The notified ISO week and year are written as invariant-culture strings, where the
            // view model reads them.
            AppSettings.SettingsManager.AddOrUpdateValue("ScheduledWeekNumber", ISOWeek.GetWeekOfYear(notified).ToString(CultureInfo.InvariantCulture));
            AppSettings.SettingsManager.AddOrUpdateValue("ScheduledYear", ISOWeek.GetYear(notified).ToString(CultureInfo.InvariantCulture));

            var viewModel = LoadWeeks();

            Assert.True(viewModel.HasToNotify);
            // A notified week stands in for the default week.
            Assert.False(viewModel.HasDefaultPeriod);
            Assert.Equal(ISOWeek.GetWeekOfYear(notified), viewModel.PeriodToNotify.WeekNumber);
            Assert.Equal(inSchedule, viewModel.AvailablePeriods.Contains(viewModel.PeriodToNotify));
            // Outside the schedule, PeriodToNotify carries only the week number and a default
            // DateFrom.
            Assert.Equal(inSchedule ? notified : default, viewModel.PeriodToNotify.DateFrom);
            // A second load has a default again, so the first load used up the notification.
            Assert.True(LoadWeeks().HasDefaultPeriod);
        }
    }
}
