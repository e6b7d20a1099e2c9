/*
 * Drives the school schedule screens: the overview with its notice, pattern spinner and read-only
 * shift list, and registering a new pattern. Pattern builds an employee pattern two weeks long
 * from a week offset, with the given day's shift plus a Tuesday 08:00-09:00 shift. Tests seed or
 * clear the first employee's patterns, send commands through session.Do, check the order of texts
 * with AssertInOrder, and after registering read the stored pattern back.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using server::DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using server::PublicationServer;
using Xunit;
using static DalvoLio.WMS.Publication.Mobile.UI.Tests.DeviceSession;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The school schedule jobs: the overview (notice, patterns by start date, the shifts per weekday,
    /// read-only) and registering a pattern (dates, shifts, overlap, delete, register).
    /// </summary>
    [Collection("Device")]
    public class SchoolScheduleJobTests
    {
        /// <summary>
        /// The earliest start date the registration screen offers, as the date picker range shows.
        /// </summary>
        private static readonly DateTime NextMonday = Store.WeekStart.AddDays(7);

        /// <summary>
        /// The week label shown under a chosen date.
        /// </summary>
        private static string Week(DateTime date) => $"Week {ISOWeek.GetWeekOfYear(date)}, {ISOWeek.GetYear(date)}";

        /// <summary>
        /// The date format of the start and end labels, in the current culture.
        /// </summary>
        private static string Date(DateTime date) => date.ToString("ddd dd-MM-yyyy", CultureInfo.CurrentCulture);

        /// <summary>
        /// EndDate is start + 13 days, the Sunday of the following week; EndWeek is the ISO week of
        /// start + 7.
        /// </summary>
        private static EmployeeSchoolSchedule Pattern(int fromWeek, DayOfWeek day, string start, string end) => new EmployeeSchoolSchedule
        {
            StartDate = Store.WeekStart.AddDays(7 * fromWeek),
            EndDate = Store.WeekStart.AddDays(7 * fromWeek + 13),
            StartWeek = (short)ISOWeek.GetWeekOfYear(Store.WeekStart.AddDays(7 * fromWeek)),
            EndWeek = (short)ISOWeek.GetWeekOfYear(Store.WeekStart.AddDays(7 * fromWeek + 7)),
            SchoolDays = new List<SchoolScheduleDay>
            {
                new SchoolScheduleDay { Day = day, Shifts = new List<SchoolShift> { new SchoolShift { Start = TimeSpan.Parse(start), End = TimeSpan.Parse(end) } } },
                new SchoolScheduleDay { Day = DayOfWeek.Tuesday, Shifts = new List<SchoolShift> { new SchoolShift { Start = TimeSpan.FromHours(8), End = TimeSpan.FromHours(9) } } }
            }
        };

        [Fact]
        public async Task OverviewShowsTheNoticeUntilDeclinedAndThePatternsShiftsPerWeekday()
        {
            await using var session = await DeviceSession.StartAsync(store =>
            {
                store.Employees[0].SchoolSchedules.Clear();
                // Added out of order (week +4 before week -2); the overview sorts by start date,
                // so row 0, the selected one, is week -2.
                store.Employees[0].SchoolSchedules.AddRange(new[] { Pattern(4, DayOfWeek.Sunday, "10:00", "12:00"), Pattern(-2, DayOfWeek.Monday, "13:00", "15:30") });
            });

            var screen = session.Do("tap btn_schoolschedule");
            // Opening shows a notice whose negative button is "Do not show again".
            Assert.Contains("negative: Do not show again", screen);
            // The selected pattern's shifts: Monday 13:00-15:30, then Tuesday.
            AssertInOrder(screen, "row 0 *", $"\"Wk {ISOWeek.GetWeekOfYear(Store.WeekStart.AddDays(-14))} ", "row 1", $"\"Wk {ISOWeek.GetWeekOfYear(Store.WeekStart.AddDays(28))} ",
                "listview_school_schedule_shifts", "\"Monday\"", "\"13:00 - 15:30\"", "\"Tuesday\"", "\"08:00 - 09:00\"");

            // Dismissing the notice and picking row 1 shows the week +4 pattern, with Tuesday
            // listed before Sunday.
            screen = session.Do("dialog positive", "select spinner_school_schedule_patterns 1");
            AssertInOrder(screen, "listview_school_schedule_shifts", "\"Tuesday\"", "\"08:00 - 09:00\"", "\"Sunday\"", "\"10:00 - 12:00\"");
            Assert.DoesNotContain("Monday", screen);
            // Long-tapping a shift on the overview offers no delete button.
            Assert.DoesNotContain("imagebutton_school_schedule_delete", session.Do("longtap listview_school_schedule_shifts 0"));

            // OK keeps the notice; "do not show again" is kept too.
            Assert.Contains("dialog: School schedule", session.Do("back", "tap btn_schoolschedule"));
            // After the negative answer, reopening shows no dialog.
            Assert.DoesNotContain("dialog:", session.Do("dialog negative", "back", "tap btn_schoolschedule"));
        }

        [Fact]
        public async Task RegisteringAPatternListsItOnTheOverview()
        {
            await using var session = await DeviceSession.StartAsync(store => store.Employees[0].SchoolSchedules.Clear());
            // Wednesday of week +2.
            var lastWednesday = NextMonday.AddDays(9);
            // The notice is declined, leaving the empty text.
            Assert.Contains("No school schedule registered.", session.Do("tap btn_schoolschedule", "dialog negative"));

            var screen = session.Do("tap btn_add_school_schedule", "tap textview_school_schedule_end_date");
            // Start defaults to NextMonday, Register stays disabled without shifts, and the end
            // picker runs from NextMonday until two years from today.
            AssertInOrder(screen, $"\"Start date: {Date(NextMonday)}\"", $"\"{Week(NextMonday)}\"", "\"Register\" (disabled)",
                $"date picker: {NextMonday:yyyy-MM-dd} from {NextMonday:yyyy-MM-dd} until {DateTime.Today.AddYears(2):yyyy-MM-dd}");
            // A picked end date updates its label and week.
            AssertInOrder(session.Do($"date {lastWednesday:yyyy-MM-dd}"), $"\"End date: {Date(lastWednesday)}\"", $"\"{Week(lastWednesday)}\"");

            // A Monday shift deleted in edit mode leaves nothing to register.
            Assert.DoesNotContain("(disabled)", session.Do("tap button_school_schedule_add_shift", "tap button_school_schedule_shift_insert"));
            // The long tap enters edit mode, where the delete button removes the row.
            screen = session.Do("longtap listview_school_schedule_registration_shifts 0", "tap imagebutton_school_schedule_delete");
            Assert.DoesNotContain("Monday", screen);
            Assert.Contains("\"Register\" (disabled)", screen);

            // Day position 2 is Wednesday; the times picked are 09:00 and 09:30.
            screen = session.Do("tap button_school_schedule_add_shift", "select spinner_school_schedule_shift_day 2",
                "tap textview_school_schedule_shift_start", "time 09:00", "tap textview_school_schedule_shift_end", "time 09:30");
            AssertInOrder(screen, "\"Start: 09:00\"", "\"End: 09:30\"");
            screen = session.Do("tap button_school_schedule_shift_insert");
            AssertInOrder(screen, "\"Wednesday\"", "\"09:00 - 09:30\"");
            Assert.DoesNotContain("(disabled)", screen);

            // Wednesday 08:00-10:00 overlaps: error 7's dialog, not inserted.
            screen = session.Do("tap button_school_schedule_add_shift", "select spinner_school_schedule_shift_day 2", "tap button_school_schedule_shift_insert");
            Assert.Contains("The school shift overlaps another school shift on that day.", screen);
            // Back on the registration list, exactly one shift row remains.
            Assert.Single(Regex.Matches(session.Do("dialog positive", "back"), "textview_shift"));

            // The registration returns the patterns, so the overview lists them without fetching again.
            screen = session.Do("tap button_school_schedule_register");
            // Exactly one progress indicator appears for register plus return to the overview.
            Assert.Single(Regex.Matches(screen, "progress shown"));
            // The overview row spans from NextMonday's week to lastWednesday's week.
            AssertInOrder(screen, "[SchoolScheduleOverviewActivity]", $"\"Wk {ISOWeek.GetWeekOfYear(NextMonday)} - Wk {ISOWeek.GetWeekOfYear(lastWednesday)}: ", "\"Wednesday\"", "\"09:00 - 09:30\"");
            var registered = Assert.Single(session.Store.Employees[0].SchoolSchedules);
            // Stored as whole weeks: the end becomes the Sunday of week +2, not the Wednesday
            // picked.
            Assert.Equal((NextMonday, NextMonday.AddDays(13)), (registered.StartDate, registered.EndDate));
            Assert.Equal((DayOfWeek.Wednesday, TimeSpan.FromHours(9)), (registered.SchoolDays.Single().Day, registered.SchoolDays.Single().Shifts.Single().Start));
        }
    }
}
