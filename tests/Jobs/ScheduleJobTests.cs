/*
 * Drives the schedule screens of a device session through text commands and checks both the dumped
 * screen text and the server-side store. Each test starts its own DeviceSession, sometimes
 * altering the store first, then sends taps, long taps, spinner selections and dialog answers
 * through session.Do, which returns the resulting screen. Week offsets become spinner positions by
 * listing the distinct ISO-week Mondays of employee 1001's shifts. Rows cuts the shift list out of
 * a dump into one string per row, so assertions can target a single row. The store is both where
 * the shown data comes from and where requests, acceptances, refusals and calendar changes are
 * read back.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using server::PublicationServer;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The schedule jobs of employee 1001 on the data file's weeks (-2 to +2 around the current one):
    /// the overview, asking for a replacement, answering a colleague's request, the rejection details
    /// and the calendar subscription.
    /// </summary>
    [Collection("Device")]
    public class ScheduleJobTests
    {
        /// <summary>The spinner position of the week <paramref name="offset"/> weeks from the current one.</summary>
        private static int Position(DeviceSession session, int offset) =>
            session.Store.Find(1001).Shifts.Select(s => ISOWeek.ToDateTime(ISOWeek.GetYear(s.StartTime), ISOWeek.GetWeekOfYear(s.StartTime), DayOfWeek.Monday))
                .Distinct().OrderBy(d => d).ToList().IndexOf(Store.WeekStart.AddDays(7 * offset));

        /// <summary>
        /// Position depends on which weeks hold shifts in this session's store, so it is computed
        /// per session. A week without shifts gives IndexOf -1, and the command then asks for
        /// position -1.
        /// </summary>
        private static string Week(DeviceSession session, int offset) => $"select layoutOrderLinesSpinner {Position(session, offset)}";

        /// <summary>
        /// Day 0 is Store.WeekStart, the Monday that Position compares against, so Day(9) is next
        /// week's Wednesday and Day(-7) last week's Monday.
        /// </summary>
        private static DateTime Day(int day) => Store.WeekStart.AddDays(day);

        /// <summary>
        /// The header a day's first row carries: day of month, then the abbreviated weekday in the
        /// current culture. A day's later rows have no header, as the Friday checks show.
        /// </summary>
        private static string DayHeader(int day) => $"TextView day \"{Day(day).Day}\"\nTextView weekday \"{Day(day):ddd}\"";

        /// <summary>The rows of the shift list, each as its views' lines.</summary>
        private static List<string> Rows(string screen)
        {
            var rows = new List<string>();
            // The list is the run of lines indented by at least four spaces right after the
            // "ListView shifts_listview" line; the first line with less indentation ends it.
            foreach (var line in screen.Split('\n').SkipWhile(l => !l.Contains("ListView shifts_listview")).Skip(1).TakeWhile(l => l.StartsWith("    ")))
            {
                // A line of exactly four spaces, "row" and a number opens a new row. Every other
                // list line is trimmed and appended with a newline, so one row reads "TextView
                // ...\nView ...". The list must begin with a row line, because rows[^1] needs an
                // existing row.
                if (Regex.IsMatch(line, @"^    row \d+$")) rows.Add("");
                else rows[^1] += line.Trim() + "\n";
            }
            return rows;
        }

        [Fact]
        public async Task ScheduleOpensOnTheCurrentWeekAndShowsAnotherGroupedPerDay()
        {
            await using var session = await DeviceSession.StartAsync();

            var screen = session.Do("tap btn_schedule_overview");
            // Opening selects the current week's position, and its first row is headed by the
            // current Monday.
            Assert.Contains($"Spinner layoutOrderLinesSpinner selected {Position(session, 0)}", screen);
            Assert.Contains(DayHeader(0), Rows(screen)[0]);

            // Last week: Monday and Wednesday with a break each, Friday with two shifts.
            var rows = Rows(session.Do(Week(session, -1)));
            // Four rows: Monday, Wednesday, and two for Friday.
            Assert.Equal(4, rows.Count);
            Assert.Contains(DayHeader(-7), rows[0]);
            // A break is summed into "+ 0:30 break" on the day's row, and the separator follows
            // it.
            Assert.Contains("TextView pause \"+ 0:30 break\"\nView separatorHolder", rows[0]);
            Assert.Contains(DayHeader(-3), rows[2]);
            // Friday's first row has no separator and its second no day header, so the separator
            // only closes a day.
            Assert.DoesNotContain("separatorHolder", rows[2]);
            Assert.DoesNotContain("monthDayHolder", rows[3]);
            Assert.Contains("time \"13:00 - 17:00\"", rows[3]);
            Assert.Contains("separatorHolder", rows[3]);
        }

        [Fact]
        public async Task EmployeeWithoutWeeksSeesTheNoSchedulesText()
        {
            // With every shift removed there are no weeks to pick, and the empty text appears
            // instead.
            await using var session = await DeviceSession.StartAsync(store => store.Find(1001).Shifts.Clear());

            Assert.Contains("TextView text_quantity_total \"There are no schedules available for you.\"", session.Do("tap btn_schedule_overview"));
        }

        [Fact]
        public async Task ReplaceableShiftIsAskedForWithAReason()
        {
            await using var session = await DeviceSession.StartAsync();
            // Wednesday of next week at 12:00, the start by which the request is found in the
            // store.
            var start = Day(9).AddHours(12);
            session.Do("tap btn_schedule_overview", Week(session, 1));

            // Friday's shelf filling is not the replacement task; Wednesday's cashier shift is days ahead.
            Assert.DoesNotContain("dialog:", session.Do("longtap shifts_listview 4"));
            // Long-tapping row 2 opens a dialog naming the weekday and the times 12:00 - 20:00.
            Assert.Matches($"txtReplacement \"{Day(9):dddd}.*12:00 - 20:00\"", session.Do("longtap shifts_listview 2"));
            session.Do("dialog negative");
            // Cancelling the dialog stores no replacement for that shift.
            Assert.DoesNotContain(session.Store.Replacements, r => r.Shift.StartTime == start);

            // The second long tap types a reason and confirms; the returned list shows row 2 as
            // Requested.
            var rows = Rows(session.Do("longtap shifts_listview 2", "type txtReason Doctor", "dialog positive"));

            Assert.Contains("replacementState \"Requested\"", rows[2]);
            var replacement = session.Store.Replacements.Single(r => r.Shift.StartTime == start);
            // The store holds employee 1001 as the requester with the typed reason.
            Assert.Equal((1001L, "Doctor"), (replacement.Requester.Id, replacement.Reason));
        }

        [Fact]
        public async Task ColleaguesShiftIsAcceptedOrDeclined()
        {
            await using var session = await DeviceSession.StartAsync();
            // Colleague 1002's requests ordered by start, so [0] is the one in week +1 and [1] the
            // one in week +2.
            var requests = session.Store.Replacements.Where(r => r.Requester.Id == 1002).OrderBy(r => r.Shift.StartTime).ToList();
            session.Do("tap btn_schedule_overview", Week(session, 1));

            // Accepting first asks for confirmation; only the positive answer sets AcceptedBy.
            Assert.Contains("dialog:", session.Do("tap accept"));
            var accepted = Rows(session.Do("dialog positive"))[1];

            // The accepted row keeps the requester's name, turns Pending and loses its accept
            // button.
            Assert.Contains("requesterEmployeeName \"Ben Okafor\"\nTextView replacementState \"Pending\"", accepted);
            Assert.DoesNotContain("accept", accepted);
            Assert.Equal(1001L, requests[0].AcceptedBy);

            // In week +2, declining removes the colleague's row and adds 1001 to RefusedBy.
            session.Do(Week(session, 2));
            Assert.Contains("dialog:", session.Do("tap decline"));
            Assert.DoesNotContain("Ben Okafor", session.Do("dialog positive"));
            Assert.Contains(1001L, requests[1].RefusedBy);
        }

        [Fact]
        public async Task RejectedRequestShowsItsDetails()
        {
            await using var session = await DeviceSession.StartAsync();
            session.Do("tap btn_schedule_overview", Week(session, 1));

            // A plain tap, unlike the long tap, opens the details screen; the dump starts with the
            // activity's name in brackets.
            var screen = session.Do("tap shifts_listview 3");

            Assert.StartsWith("[ReplacementDetailsActivity]", screen);
            // Day(10) is next week's Thursday; the rejection reason is shown with the shift's
            // details.
            foreach (var text in new[] { $"shift_details_date \"{Day(10).Day}\"", $"shift_details_day \"{Day(10):ddd}\"", "shift_info_time \"09:00 - 13:00\"",
                "shift_info_departement \"Checkout\"", "shift_info_task \"Cashier - Centre\"", "replacement_state_label \"Rejected\"", "txtRejectionReason \"Too few colleagues that day\"" })
            {
                Assert.Contains(text, screen);
            }
        }

        [Fact]
        public async Task CalendarIsRevokedExplainedAndActivated()
        {
            // A calendar id is set beforehand so that revoking has something to clear.
            await using var session = await DeviceSession.StartAsync(store => store.Find(1001).CalendarId = Guid.NewGuid());
            var employee = session.Store.Find(1001);

            // On the schedule screen, add_order_line_button opens the calendar overview.
            Assert.StartsWith("[CalendarOverviewActivity]", session.Do("tap btn_schedule_overview", "tap add_order_line_button"));
            Assert.Contains("dialog: Your calendar link has been revoked.", session.Do("tap btnCalendarRevoke"));
            // Revoking clears the id on the same employee object the test holds.
            Assert.Null(employee.CalendarId);
            Assert.Contains("dialog: The instructions have been sent", session.Do("dialog positive", "tap btnCalendarSendInstructions"));
            // One instruction entry is recorded: the current UI culture's two-letter language
            // code.
            Assert.Equal(new[] { CultureInfo.CurrentUICulture.TwoLetterISOLanguageName }, employee.CalendarInstructions);
            // Back from the calendar screen is the schedule again.
            Assert.StartsWith("[ScheduleOverviewActivity]", session.Do("dialog positive", "back"));

            // Activating gives the employee a new CalendarId, read afterwards from the same
            // object.
            var screen = session.Do("tap add_order_line_button", "tap btnCalendarActivate");

            // Host and path of the publication address, the server's Guid, and no port (the link is built from the host).
            Assert.Contains($"calendar app: subscribe to webcal://127.0.0.1/publication/calendar/retrieve/{employee.CalendarId}/", screen);
        }
    }
}
