/*
 * Checks that the school schedule registration view model rejects a new period only when it
 * overlaps an existing one on the same day. Ranges are treated as half-open, so periods whose ends
 * touch are allowed. Each case records the coded errors and the shift raised for insertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    public class SchoolShiftOverlapTests
    {
        public SchoolShiftOverlapTests()
        {
            ModelTestEnvironment.Start();
        }

        /// <summary>
        /// Against Monday 08:00-10:00: periods that only touch it, or lie on another day, are inserted.
        /// </summary>
        [Theory]
        [InlineData(DayOfWeek.Monday, "10:00", "11:00", true)]
        [InlineData(DayOfWeek.Monday, "07:00", "08:00", true)]
        [InlineData(DayOfWeek.Monday, "09:45", "10:30", false)]
        [InlineData(DayOfWeek.Tuesday, "08:00", "10:00", true)]
        public void OverlapIsHalfOpen(DayOfWeek day, string start, string end, bool inserted)
        {
            // The existing schedule is one Monday period from 08:00 to 10:00, looked up by day.
            var viewModel = new ShiftRegistrationViewModel
            {
                SchoolScheduleShiftByDay = new[] { new Shift { Day = DayOfWeek.Monday, Start = TimeSpan.FromHours(8), End = TimeSpan.FromHours(10) } }
                    .ToLookup(s => s.Day)
            };
            var errors = new List<int>();
            Shift requested = null;
            viewModel.CodedErrorOccurred += (sender, e) => errors.Add(e.ErrorCode);
            viewModel.ShiftInsertRequest += (sender, e) => requested = e.SchoolShift;

            viewModel.RegistrationDay = day;
            viewModel.StartTime = TimeSpan.Parse(start);
            viewModel.EndTime = TimeSpan.Parse(end);

            Assert.Equal(inserted, viewModel.PerformRequestShiftInsert());
            // A rejection raises exactly one error, the within-day overlap code, and an insert
            // raises none.
            Assert.Equal(inserted ? new int[0] : new[] { ErrorConstants.OverlappingSchoolShiftWithinDay }, errors);
            // requested stays null on a rejection, so the comparison is false.
            Assert.Equal(inserted, requested?.Day == day);
        }
    }
}
