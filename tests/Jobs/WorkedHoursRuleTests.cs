using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.TimeRegistration;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Tests;
using Xunit;
using Remote = DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The week's total of the worked hours and the clock status that the app takes from the server.
    /// </summary>
    [Collection("Device")]
    public class WorkedHoursRuleTests
    {
        private static Task Completion(Action<EventHandler> subscribe, Action start)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((s, e) => done.TrySetResult(true));
            start();
            return done.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The total is the sum of the chosen week's days only, even after another week was shown,
        /// and it belongs under the week's last day.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0 }, 3.25, "Wednesday")]
        [InlineData(new[] { 0, 1 }, 12.0, "Tuesday")]
        public async Task WeekTotalIsTheSumOfTheChosenWeekUnderItsLastDay(int[] chosenWeeks, double totalHours, string lastDay)
        {
            await using var session = await DeviceSession.StartAsync(WorkedHoursJobTests.SeedTwoWeeks);
            var viewModel = new WorkedHoursViewModel();
            await Completion(h => viewModel.GetAvailableWorkedHoursCompleted += h, viewModel.GetAvailableWorkedHours);

            foreach (var period in chosenWeeks.Select(i => viewModel.AvailablePeriods[i]))
                await Completion(h => viewModel.GetWorkedHoursCompleted += h, () => viewModel.GetWorkedHours(period.Year, period.WeekNumber));

            Assert.Equal(TimeSpan.FromHours(totalHours), viewModel.TotalWorkedHours);
            Assert.Equal(new[] { lastDay }, viewModel.WorkedHours.Where(d => viewModel.IsLastInWeek(d.StartTime)).Select(d => d.StartTime.DayOfWeek.ToString()));
        }

        [Theory]
        [InlineData(Remote.ClockStatus.ClockedOut, null, ClockStatus.ClockedOut)]
        [InlineData(Remote.ClockStatus.ClockedIn, "2027-01-04T08:00:00", ClockStatus.ClockedIn)]
        [InlineData(Remote.ClockStatus.OnBreak, "2027-01-04T12:30:00", ClockStatus.OnBreak)]
        public void ClockStatusIsTakenOverWithItsTime(Remote.ClockStatus status, string since, ClockStatus expected)
        {
            ModelTestEnvironment.Start();
            var sinceTime = since == null ? (DateTime?)null : DateTime.Parse(since, System.Globalization.CultureInfo.InvariantCulture);

            var mapped = Mapper.Map<Remote.EmployeeClockTimeStatus, EmployeeClockTimeStatus>(new Remote.EmployeeClockTimeStatus { Status = status, StatusSince = sinceTime });

            Assert.Equal((expected, sinceTime), (mapped.Status, mapped.StatusSince));
        }
    }
}
