/*
 * Week and date arithmetic: computes the ISO 8601 week number and week-based year of a date, and
 * finds the next or previous occurrence of a weekday.
 */
using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Utilities
{
    public static class DateTimeHelper
    {
        public static void GetIsoWeekAndYear(this DateTime date, out short year, out short weekNumber)
        {
            var calendar = CultureInfo.InvariantCulture.Calendar;
            var day = calendar.GetDayOfWeek(date);
            // Monday to Wednesday are moved forward three days so GetWeekOfYear with the
            // first-four-day rule lands in the same week as that week's Thursday.
            var businessDay = day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday
                                    ? date.AddDays(3)
                                    : date;
            // Return the week of our adjusted day
            weekNumber =
                (short)calendar.GetWeekOfYear(businessDay, CalendarWeekRule.FirstFourDayWeek,
                                            DayOfWeek.Monday);
            // Return the iso year
            var isoMonday = DateTimeHelper.GetPreviousDay(DayOfWeek.Monday, date);
            // The ISO year is the calendar year of the week's Thursday. For a Sunday,
            // GetPreviousDay goes back 6 days to Monday and this adds 3, giving the preceding
            // Thursday.
            var isoThursday = isoMonday.AddDays(3);
            year = (short)isoThursday.Year;
        }

        public static DateTime GetNextDay(DayOfWeek day, DateTime date)
        {
            // Adding 7 before the modulo keeps the result in 0 to 6. For Monday from a Friday this
            // is (1 - 5 + 7) % 7 = 3, and the same weekday gives 0.
            var daysToSkip = ((int)day - (int)date.DayOfWeek + 7) % 7;
            return date.AddDays(daysToSkip);
        }

        public static DateTime GetPreviousDay(DayOfWeek day, DateTime date)
        {
            // C# keeps the sign of the left operand, so the result is in -6 to 0. For Monday from
            // a Wednesday it is (1 - 3 - 7) % 7 = -2, and from a Monday it is -7 % 7 = 0, so the
            // date itself is returned.
            var daysToSkip = ((int)day - (int)date.DayOfWeek - 7) % 7;
            return date.AddDays(daysToSkip);
        }
    }
}
