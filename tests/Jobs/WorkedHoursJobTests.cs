/*
 * Checks the worked-hours screen and the time registration screen against server data.
 * SeedTwoWeeks replaces the first employee's shifts so the per-day and per-week sums can be worked
 * out by hand, and Between cuts one section out of a screen dump so order checks stay inside it.
 * The clock test starts the employee on a break since 07:45 and, after each button, compares the
 * screen with the status the server now holds.
 */
extern alias server;

using System;
using System.Globalization;
using System.Threading.Tasks;
using server::DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;
using server::PublicationServer;
using Xunit;
using static DalvoLio.WMS.Publication.Mobile.UI.Tests.DeviceSession;
using Shift = server::DalvoLio.WMS.Publication.WebApi.Contract.Schedule.Shift;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The worked hours job (weeks newest first, a row per day, the week's total under the last day)
    /// and the time registration job (status on opening, clocking answered by the server).
    /// </summary>
    [Collection("Device")]
    public class WorkedHoursJobTests
    {
        /// <summary>
        /// Mondays of last week and of the week before.
        /// </summary>
        private static readonly DateTime LastWeek = Store.WeekStart.AddDays(-7);
        private static readonly DateTime WeekBefore = Store.WeekStart.AddDays(-14);

        /// <summary>
        /// A shift on day from start to end hour and minute.
        /// </summary>
        private static Shift Worked(DateTime day, int startHour, int startMinute, int endHour, int endMinute, bool isPause = false) =>
            new Shift { StartTime = day.AddHours(startHour).AddMinutes(startMinute), EndTime = day.AddHours(endHour).AddMinutes(endMinute), IsPause = isPause };

        /// <summary>
        /// Employee 1001 worked only these: last Wednesday 3:15; the week before Monday 4:00 and Tuesday
        /// 8:30 less a half-hour pause.
        /// </summary>
        internal static void SeedTwoWeeks(Store store)
        {
            // Existing shifts are replaced, so only these count.
            var shifts = store.Employees[0].Shifts;
            shifts.Clear();
            shifts.AddRange(new[]
            {
                Worked(LastWeek.AddDays(2), 10, 0, 13, 15),
                Worked(WeekBefore, 8, 0, 12, 0),
                Worked(WeekBefore.AddDays(1), 9, 0, 17, 30),
                Worked(WeekBefore.AddDays(1), 12, 0, 12, 30, isPause: true)
            });
        }

        /// <summary>
        /// The week label's start: opening quote, ISO week number, colon.
        /// </summary>
        private static string Week(DateTime monday) => $"\"Week {ISOWeek.GetWeekOfYear(monday)}:";

        private static string FullDate(DateTime day) => day.ToString("d MMM yyyy", CultureInfo.CurrentCulture);

        /// <summary>
        /// Text from the first from up to the first until after it, until excluded. If either is
        /// missing, Substring throws and the test fails.
        /// </summary>
        private static string Between(string screen, string from, string until)
        {
            var start = screen.IndexOf(from, StringComparison.Ordinal);
            return screen.Substring(start, screen.IndexOf(until, start, StringComparison.Ordinal) - start);
        }

        [Fact]
        public async Task WorkedHoursShowTheChosenWeekPerDayWithItsTotal()
        {
            await using var session = await DeviceSession.StartAsync(SeedTwoWeeks);

            var screen = session.Do("tap btn_workedHours");
            // Weeks are listed newest first, and row 0 is selected on opening.
            AssertInOrder(Between(screen, "Spinner spinnerWorkedHoursWeeks", "ListView"), "selected 0", "row 0 *", Week(LastWeek), "row 1", Week(WeekBefore));
            // One row, Wednesday 3:15, then the week's summary, also 3:15.
            AssertInOrder(Between(screen, "ListView", "btnWorkedHoursFaq"),
                "row 0", "\"Wednesday\"", FullDate(LastWeek.AddDays(2)), "\"3:15 hours\"", "AdditionalDayResults", "\"3:15 hours\"");

            var weekBefore = Between(session.Do("select spinnerWorkedHoursWeeks 1"), "ListView", "btnWorkedHoursFaq");
            // Tuesday 9:00-17:30 less the half-hour pause is 8:00; the week is 4:00 + 8:00 =
            // 12:00, and the pause gets no row of its own.
            AssertInOrder(weekBefore,
                "row 0", "\"Monday\"", FullDate(WeekBefore), "\"4:00 hours\"", "WorkTimeOverviewLine",
                "row 1", "\"Tuesday\"", FullDate(WeekBefore.AddDays(1)), "\"8:00 hours\"",
                "AdditionalDayResults", "\"Total of the week\"", "txtWorkTimeOverviewTimeSpan \"12:00 hours\"");
            // Splitting on the marker leaves one piece per occurrence after the first piece, so
            // the summary appears exactly once.
            Assert.Single(weekBefore.Split("AdditionalDayResults")[1..]);
            Assert.DoesNotContain("Wednesday", weekBefore);

            // The server no longer has hours for last week: choosing it shows no rows.
            session.Store.Employees[0].Shifts.RemoveAll(s => s.StartTime >= LastWeek);
            // Choosing the week again fetches its hours anew.
            screen = session.Do("select spinnerWorkedHoursWeeks 0");
            Assert.DoesNotContain("row", Between(screen, "ListView", "btnWorkedHoursFaq"));
            Assert.Contains("txtWorkedHoursUnavailable \"No hours were worked in this week.\"", screen);
        }

        [Fact]
        public async Task ClockingShowsEachStatusTheServerAnswers()
        {
            // Today at 07:45, the start of the seeded break.
            var since = DateTime.Today.AddHours(7).AddMinutes(45);
            await using var session = await DeviceSession.StartAsync(store =>
            {
                store.Employees[0].Clock.Status = ClockStatus.OnBreak;
                store.Employees[0].Clock.StatusSince = since;
            });
            var clock = session.Store.Employees[0].Clock;
            // Formatted with the short time pattern; a null time leaves "Since " empty.
            string Since(DateTime? time) => $"txtClockStatusSince \"Since {time:t}\"";

            var screen = session.Do("tap btn_time_registration");
            Assert.Contains("txtClockStatus \"On break\"", screen);
            Assert.Contains(Since(since), screen);

            // Clocking out changes the stored status, and the screen drops the since line.
            screen = session.Do("tap btnClockOut");
            Assert.Equal(ClockStatus.ClockedOut, clock.Status);
            Assert.Contains("txtClockStatus \"Clocked out\"", screen);
            Assert.DoesNotContain("txtClockStatusSince", screen);

            screen = session.Do("tap btnClockPause");
            // Pausing while clocked out is refused with a dialog, and the status stays Clocked
            // out.
            Assert.Contains("dialog: Only a clocked in employee can pause.", screen);
            Assert.Contains("txtClockStatus \"Clocked out\"", screen);

            // After the dialog, clocking in shows the since time the server stored.
            screen = session.Do("dialog positive", "tap btnClockIn");
            Assert.Equal(ClockStatus.ClockedIn, clock.Status);
            Assert.Contains("txtClockStatus \"Clocked in\"", screen);
            Assert.Contains(Since(clock.StatusSince), screen);

            screen = session.Do("tap btnClockPause");
            Assert.Equal(ClockStatus.OnBreak, clock.Status);
            Assert.Contains("txtClockStatus \"On break\"", screen);
        }
    }
}
