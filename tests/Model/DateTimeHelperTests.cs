using System;
using System.Globalization;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    public class DateTimeHelperTests
    {
        [Theory]
        [InlineData("2024-12-30", 2025, 1)]  // Monday of the week that holds 1 January
        [InlineData("2021-01-03", 2020, 53)] // Sunday closing the last week of the year before
        public void IsoWeekAndYearFollowTheWeeksThursday(string date, short expectedYear, short expectedWeek)
        {
            DateTime.Parse(date, CultureInfo.InvariantCulture).GetIsoWeekAndYear(out var year, out var week);

            Assert.Equal((expectedYear, expectedWeek), (year, week));
        }
    }
}
