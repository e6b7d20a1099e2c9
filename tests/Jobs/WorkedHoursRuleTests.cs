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
        [Fact]
        public async Task WeekTotalIsTheSumOfTheChosenWeekUnderItsLastDay()
        {
            await using var session = await DeviceSession.StartAsync(WorkedHoursJobTests.SeedTwoWeeks);
            var viewModel = new WorkedHoursViewModel();
            await Completion(h => viewModel.GetAvailableWorkedHoursCompleted += h, viewModel.GetAvailableWorkedHours);

            foreach (var period in viewModel.AvailablePeriods.Take(2).ToList())
                await Completion(h => viewModel.GetWorkedHoursCompleted += h, () => viewModel.GetWorkedHours(period.Year, period.WeekNumber));

            Assert.Equal(TimeSpan.FromHours(12), viewModel.TotalWorkedHours);
            Assert.Equal(new[] { "Tuesday" }, viewModel.WorkedHours.Where(d => viewModel.IsLastInWeek(d.StartTime)).Select(d => d.StartTime.DayOfWeek.ToString()));
        }

        [Fact]
        public void ClockStatusIsTakenOverWithItsTime()
        {
            ModelTestEnvironment.Start();
            DateTime? since = new DateTime(2027, 1, 4, 12, 30, 0);

            var mapped = Mapper.Map<Remote.EmployeeClockTimeStatus, EmployeeClockTimeStatus>(new Remote.EmployeeClockTimeStatus { Status = Remote.ClockStatus.OnBreak, StatusSince = since });

            Assert.Equal((ClockStatus.OnBreak, since), (mapped.Status, mapped.StatusSince));
        }
    }
}
