/*
 * Checks that RegistrationViewModel groups inserted school shifts by day, Monday first, with each
 * day's shifts ordered by start time.
 */
using System;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// School shifts are shown Monday to Sunday, each day by start time.
    /// </summary>
    public class WeekOrderingTests
    {
        public WeekOrderingTests()
        {
            ModelTestEnvironment.Start();
        }

        [Fact]
        public void SchoolShiftsAreOrderedMondayToSunday()
        {
            var viewModel = new RegistrationViewModel();

            // The shifts go in out of order, and Sunday must come last even though its DayOfWeek
            // value is the lowest.
            foreach (var (day, hour) in new[] { (DayOfWeek.Sunday, 9), (DayOfWeek.Monday, 13), (DayOfWeek.Wednesday, 8), (DayOfWeek.Monday, 8) })
                viewModel.InsertSchoolShift(new Shift { Day = day, Start = TimeSpan.FromHours(hour), End = TimeSpan.FromHours(hour + 1) });

            // Days with no shifts, like Tuesday, don't appear as groups.
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Wednesday, DayOfWeek.Sunday }, viewModel.SchoolShiftsByDay.Select(day => day.Key));
            // Monday's 13:00 shift went in before the 08:00 one.
            Assert.Equal(new[] { 8, 13 }, viewModel.SchoolShiftsByDay[DayOfWeek.Monday].Select(s => s.Start.Hours));
        }
    }
}
