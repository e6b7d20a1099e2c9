using System;
using System.Globalization;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The rules of the registration screen (its dates) and of the shift screen's
    /// times.
    /// </summary>
    public class SchoolScheduleRuleTests
    {
        public SchoolScheduleRuleTests()
        {
            ModelTestEnvironment.SignIn(ModelTestEnvironment.RefusedUrl());
        }

        private static DateTime Day(string date) => DateTime.Parse(date, CultureInfo.InvariantCulture);

        /// <summary>
        /// With Monday 28 Dec 2026 as the minimum: a start below it is ignored, an end before the start
        /// is ignored and a start past the end pulls the end along; the pattern runs from the start's
        /// Monday to the end's Sunday, with ISO weeks and years (Friday 1 Jan 2027 is in week 53 of 2026).
        /// </summary>
        [Theory]
        [InlineData("2026-12-27", "2026-12-28", "2026-12-28", "2026-12-28", "2027-01-03", "53/2026-53/2026")]
        [InlineData("2027-01-06", "2027-01-05", "2027-01-06", "2027-01-04", "2027-01-10", "1/2027-1/2027")]
        [InlineData("2026-12-31", "2027-01-01", "2027-01-01", "2026-12-28", "2027-01-03", "53/2026-53/2026")]
        public void DatesStayBetweenTheMinimumAndWholeWeeks(string start, string end, string expectedEnd, string patternStart, string patternEnd, string weeks)
        {
            var viewModel = new RegistrationViewModel { MinimumStartDate = Day("2026-12-28") };
            viewModel.SetInitialValues();

            viewModel.UserStartDate = Day(start);
            viewModel.UserEndDate = Day(end);

            var pattern = viewModel.NewPattern;
            Assert.Equal(Day(start) < viewModel.MinimumStartDate ? viewModel.MinimumStartDate : Day(start), viewModel.UserStartDate);
            Assert.Equal(Day(expectedEnd), viewModel.UserEndDate);
            Assert.Equal((Day(patternStart), Day(patternEnd)), (pattern.StartDate, pattern.EndDate));
            Assert.Equal(weeks, $"{pattern.StartWeek}/{pattern.StartYear}-{pattern.EndWeek}/{pattern.EndYear}");
        }

        /// <summary>
        /// From 08:00-10:00: the minimum end follows the start by 15 minutes; an end still after the new
        /// start is kept, one not after it becomes the minimum.
        /// </summary>
        [Theory]
        [InlineData("09:00", "10:00", "09:15")]
        [InlineData("10:00", "10:15", "10:15")]
        public void TheEndStaysAQuarterAfterTheStart(string start, string expectedEnd, string expectedMinimumEnd)
        {
            var viewModel = new ShiftRegistrationViewModel();

            viewModel.StartTime = TimeSpan.Parse(start);

            Assert.Equal((TimeSpan.Parse(expectedEnd), TimeSpan.Parse(expectedMinimumEnd)), (viewModel.EndTime, viewModel.MinimumEndTime));
        }
    }
}
