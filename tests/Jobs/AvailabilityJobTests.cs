/*
 * Runs the availability and Freizeit screens of employee 1001 through text commands and checks the
 * screen dumps and the seeded store behind them. Each test starts its own DeviceSession,
 * optionally changing the store first, then sends commands through session.Do and asserts on the
 * text it returns, either fragment by fragment or in order through AssertInOrder. Times, Date and
 * TimeText build the expected strings from the store and from the app's own Freizeit display text,
 * so the checks follow the current culture and the app's formatting. After a save, the store is
 * read again to confirm what the server kept.
 */
extern alias server;

using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using DalvoLio.WMS.Publication.Mobile.Model.Tests;
using server::DalvoLio.WMS.Publication.WebApi.Contract.Availability;
using server::PublicationServer;
using Xunit;
using static DalvoLio.WMS.Publication.Mobile.UI.Tests.DeviceSession;
using Freizeit = DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The availability jobs (week overview, add, edit and delete, merge) and the Freizeit jobs, for employee 1001
    /// with the data file's entries: availability Monday 08:00–17:00, Wednesday 12:00–22:00, Saturday 09:00–13:00
    /// and 14:00–18:00; Freizeit on day -2 10:00–14:00, day 12 08:00–12:00 and day 19 all day.
    /// </summary>
    [Collection("Device")]
    public class AvailabilityJobTests
    {
        /// <summary>
        /// Lists one day's stored entries sorted by start, e.g. Saturday gives "09:00-13:00
        /// 14:00-18:00" and an empty day gives ""; the backslash escapes the colon in the TimeSpan
        /// format.
        /// </summary>
        private static string Times(Store store, DayOfWeek day) =>
            string.Join(" ", store.Find(1001).Availability.Where(a => a.Day == day).OrderBy(a => a.StartTime).Select(a => $"{a.StartTime:hh\\:mm}-{a.EndTime:hh\\:mm}"));

        /// <summary>
        /// A day counted from the store's week start, formatted as the Freizeit list shows it.
        /// </summary>
        private static string Date(int day) => Store.WeekStart.AddDays(day).ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture);

        /// <summary>
        /// Uses the entity's own display text, so the expected value matches however the app
        /// formats a time range.
        /// </summary>
        private static string TimeText(int startHour, int endHour) =>
            new Freizeit { Start = TimeSpan.FromHours(startHour), End = TimeSpan.FromHours(endHour) }.GetTimeSpanDisplayText();

        [Fact]
        public async Task OverviewShowsEachDayMondayToSundayWithWholeDaysAndNothingTexts()
        {
            // A Friday entry from 00:00 to 23:59, which the overview shows as available all day.
            await using var session = await DeviceSession.StartAsync(store => store.Find(1001).Availability.Add(new EmployeeAvailability
            {
                EmployeeAvailabilityId = store.NextId(), Day = DayOfWeek.Friday, StartTime = TimeSpan.Zero, EndTime = new TimeSpan(23, 59, 0)
            }));

            // Days with entries show their list; days without them show the info text instead, all
            // in Monday to Sunday order.
            AssertInOrder(session.Do("tap btn_availability"),
                "ListView lvwMonday", "\"08:00\"", "\"17:00\"",
                "txtTuesdayInfo \"No availability entered\"",
                "ListView lvwWednesday", "\"12:00\"", "\"22:00\"",
                "txtThursdayInfo \"No availability entered\"",
                "ListView lvwFriday", "txtUnkownDisplayText \"Available all day\"",
                "ListView lvwSaturday", "row 0", "\"09:00\"", "\"13:00\"", "row 1", "\"14:00\"", "\"18:00\"",
                "txtSundayInfo \"No availability entered\"");
        }

        [Fact]
        public async Task AddKeepsTheEndAfterTheStartAndShowsTheServersAnswer()
        {
            await using var session = await DeviceSession.StartAsync();
            // Spinner index 1 is Tuesday, as the save below shows; the start is set to 10:00
            // before the end picker opens.
            session.Do("tap btn_availability", "tap btnAddAvailability", "select spnAvailabilityDay 1",
                "tap txtAvailabilityStartTime", "time 10:00", "tap txtAvailabilityEndTime");

            // An end of 09:00, before the start, is moved to 10:15, a quarter after the start.
            Assert.Contains("txtAvailabilityEndTime \"10:15\"", session.Do("time 09:00"));
            // Saving returns to the overview, where Tuesday now lists the new entry ahead of
            // Thursday's info text.
            AssertInOrder(session.Do("tap btnAvailabilitySave"), "[AvailabilityActivity]", "ListView lvwTuesday", "\"10:00\"", "\"10:15\"", "txtThursdayInfo");
            Assert.Equal("10:00-10:15", Times(session.Store, DayOfWeek.Tuesday));
        }

        [Fact]
        public async Task AnEntryIsEditedAndDeletedThroughTheMaintainScreen()
        {
            await using var session = await DeviceSession.StartAsync();
            // Row 0 of Wednesday is its only entry, 12:00–22:00; its start moves to 13:00.
            session.Do("tap btn_availability", "tap lvwWednesday 0", "tap txtAvailabilityStartTime", "time 13:00");

            AssertInOrder(session.Do("tap btnAvailabilitySave"), "ListView lvwWednesday", "\"13:00\"", "\"22:00\"", "txtThursdayInfo");
            Assert.Equal("13:00-22:00", Times(session.Store, DayOfWeek.Wednesday));

            // Deleting needs the confirmation's positive answer, after which Wednesday shows its
            // empty text and the store has no Wednesday entry.
            Assert.Contains("txtWednesdayInfo \"No availability entered\"", session.Do("tap lvwWednesday 0", "tap btnAvailabilityDelete", "dialog positive"));
            Assert.Equal("", Times(session.Store, DayOfWeek.Wednesday));
        }

        /// <summary>
        /// Saturday 09:00–13:00 stretched to 15:00 overlaps 14:00–18:00: merged, or refused by the server (error 8).
        /// </summary>
        [Theory]
        [InlineData("dialog positive", "09:00-18:00", "txtBisTimeSpan \"18:00\"")]
        [InlineData("dialog negative", "09:00-13:00 14:00-18:00", "The availability overlaps another availability on that day.")]
        public async Task AnOverlappingEntryIsMergedOrRefused(string answer, string saturday, string shown)
        {
            // Row 0 of Saturday is 09:00–13:00, stretched to 15:00 so that it overlaps
            // 14:00–18:00.
            await using var session = await DeviceSession.StartAsync();
            session.Do("tap btn_availability", "tap lvwSaturday 0", "tap txtAvailabilityEndTime", "time 15:00");

            // Saving an overlap first asks whether to merge.
            Assert.Contains("Merge them into one?", session.Do("tap btnAvailabilitySave"));
            Assert.Contains(shown, session.Do(answer));
            // Merging leaves one entry from 09:00 to 18:00; declining leaves both as they were.
            Assert.Equal(saturday, Times(session.Store, DayOfWeek.Saturday));
        }

        [Fact]
        public async Task FreizeitIsListedByDateAndAddedFromTheFirstMutationDate()
        {
            await using var session = await DeviceSession.StartAsync();
            // The first date a new entry may take: today plus the employee's lead days.
            var first = Store.Today.AddDays(session.Store.Find(1001).FreizeitLeadDays);

            // The list runs by date, and the day-19 entry shows "All day" instead of times.
            AssertInOrder(session.Do("tap btn_freizeit"), $"\"{Date(-2)}\"", TimeText(10, 14), $"\"{Date(12)}\"", TimeText(8, 12), $"\"{Date(19)}\"", "\"All day\"");
            // The first mutation date can arrive before the screen listens for it: each opening shows it.
            for (var opening = 0; opening < 6; opening++)
            {
                // Each of the six openings must show the first date.
                Assert.Contains($"txtFreizeitDate \"{first:ddd d MMM yyyy}\"", session.Do("tap btnAddFreizeit"));
                session.Do("back");
            }
            // The picker opens on the first date and allows nothing earlier.
            AssertInOrder(session.Do("tap btnAddFreizeit", "tap txtFreizeitDate"), $"txtFreizeitDate \"{first:ddd d MMM yyyy}\"", $"date picker: {first:yyyy-MM-dd} from {first:yyyy-MM-dd}");

            session.Do($"date {first:yyyy-MM-dd}", "tap txtFreizeitStartTime", "time 07:00", "tap txtFreizeitEndTime", "time 08:00");
            // The new 07:00–08:00 entry is listed after day -2 and before day 12.
            AssertInOrder(session.Do("tap btnFreizeitSave"), "[FreizeitActivity]", $"\"{Date(-2)}\"", $"\"{first:ddd d MMM yyyy}\"", TimeText(7, 8), $"\"{Date(12)}\"");
            Assert.Contains(session.Store.Find(1001).Freizeit, f => f.Date == first && f.StartTime == TimeSpan.FromHours(7));
        }

        [Fact]
        public async Task FreizeitAddScreenOpenedAfterTheSignInExpiredGivesTheEmployeeError()
        {
            await using var session = await DeviceSession.StartAsync();
            session.Do("tap btn_freizeit");
            // Expired one minute ago, carrying only the employee and expiry claims.
            var expired = DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds();
            // Replaced after the overview is open, so the add screen opens with an expired
            // sign-in.
            new UserAccount().ReplaceAccessToken(ModelTestEnvironment.CreateToken($"{{\"employee_id\":1001,\"exp\":{expired}}}"));

            Assert.DoesNotContain("app crashed", session.Do("tap btnAddFreizeit"));
            // Saving with the expired sign-in reports the employee as unknown.
            Assert.Contains("Your employee details are unknown.", session.Do("tap btnFreizeitSave"));
        }

        [Fact]
        public async Task FreizeitIsEditedAndDeletedThroughTheMaintainScreen()
        {
            await using var session = await DeviceSession.StartAsync();
            // Row 1 is day 12, 08:00–12:00, because the list is ordered by date.
            session.Do("tap btn_freizeit", "tap lvwFreizeit 1", "tap txtFreizeitStartTime", "time 09:00");

            AssertInOrder(session.Do("tap btnFreizeitSave"), "[FreizeitActivity]", $"\"{Date(12)}\"", TimeText(9, 12), $"\"{Date(19)}\"");
            Assert.Contains(session.Store.Find(1001).Freizeit, f => f.Date == Store.WeekStart.AddDays(12) && f.StartTime == TimeSpan.FromHours(9));

            // Deleting row 1 removes day 12, leaving two of the three seeded entries.
            Assert.DoesNotContain(Date(12), session.Do("tap lvwFreizeit 1", "tap btnFreizeitDelete", "dialog positive"));
            Assert.Equal(2, session.Store.Find(1001).Freizeit.Count);
        }
    }
}
