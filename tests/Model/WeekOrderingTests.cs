using System;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;
using Xunit;
using Availability = DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability.Availability;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// Availability and school shifts are shown Monday to Sunday, each day by start time; a day without
    /// availability has one empty placeholder.
    /// </summary>
    public class WeekOrderingTests
    {
        private static readonly DayOfWeek[] MondayToSunday =
        {
            DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday,
            DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday
        };

        public WeekOrderingTests()
        {
            ModelTestEnvironment.Start();
        }

        [Fact]
        public void AvailabilityHasEveryDayMondayToSunday()
        {
            var viewModel = new AvailabilityOverviewViewModel
            {
                Availabilities = new[]
                {
                    new Availability { Day = DayOfWeek.Sunday, Start = TimeSpan.FromHours(10), End = TimeSpan.FromHours(12) },
                    new Availability { Day = DayOfWeek.Monday, Start = TimeSpan.FromHours(12), End = TimeSpan.FromHours(14) },
                    new Availability { Day = DayOfWeek.Monday, Start = TimeSpan.FromHours(8), End = TimeSpan.FromHours(10) }
                }
            };

            Assert.Equal(MondayToSunday, viewModel.AvailabilitiesByDay.Select(day => day.Key));
            Assert.Equal(new[] { 8, 12 }, viewModel.AvailabilitiesByDay[DayOfWeek.Monday].Select(a => a.Start.Hours));
            Assert.Equal(TimeSpan.Zero, viewModel.AvailabilitiesByDay[DayOfWeek.Friday].Single().End);
        }

        [Fact]
        public void SchoolShiftsAreOrderedMondayToSunday()
        {
            var viewModel = new RegistrationViewModel();

            foreach (var (day, hour) in new[] { (DayOfWeek.Sunday, 9), (DayOfWeek.Monday, 13), (DayOfWeek.Wednesday, 8), (DayOfWeek.Monday, 8) })
                viewModel.InsertSchoolShift(new Shift { Day = day, Start = TimeSpan.FromHours(hour), End = TimeSpan.FromHours(hour + 1) });

            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Wednesday, DayOfWeek.Sunday }, viewModel.SchoolShiftsByDay.Select(day => day.Key));
            Assert.Equal(new[] { 8, 13 }, viewModel.SchoolShiftsByDay[DayOfWeek.Monday].Select(s => s.Start.Hours));
        }
    }
}
