/*
 * Checks the AutoMapper maps in both directions between the Web API's school schedule, nested by
 * day, and the app's flat Pattern of shifts. It also checks that a replacement response maps only
 * its id. The maps are registered by the shared test start-up, which the constructor triggers
 * before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.WebApi.Contract.Replacement;
using DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using Xunit;
using Shift = DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule.Shift;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    public class MappingTests
    {
        public MappingTests()
        {
            // xUnit builds a new instance for each test, but the start-up behind this call runs
            // only on the first.
            ModelTestEnvironment.Start();
        }

        /// <summary>
        /// Builds a period from whole hours; for example, At(8, 10) runs from 08:00 to 10:00.
        /// </summary>
        private static SchoolShift At(int startHour, int endHour) =>
            new SchoolShift { Start = TimeSpan.FromHours(startHour), End = TimeSpan.FromHours(endHour) };

        [Fact]
        public void SchoolScheduleIsFlattenedToOneShiftPerPeriod()
        {
            // Tuesday has no periods, so it should leave nothing in the flat list.
            var schedule = new EmployeeSchoolSchedule
            {
                SchoolDays = new List<SchoolScheduleDay>
                {
                    new SchoolScheduleDay { Day = DayOfWeek.Monday, Shifts = new List<SchoolShift> { At(8, 10), At(13, 15) } },
                    new SchoolScheduleDay { Day = DayOfWeek.Tuesday, Shifts = new List<SchoolShift>() },
                    new SchoolScheduleDay { Day = DayOfWeek.Wednesday, Shifts = new List<SchoolShift> { At(9, 11) } }
                }
            };

            var pattern = Mapper.Map<EmployeeSchoolSchedule, Pattern>(schedule);

            Assert.Equal(
                new[] { (DayOfWeek.Monday, 8, 10), (DayOfWeek.Monday, 13, 15), (DayOfWeek.Wednesday, 9, 11) },
                pattern.SchoolShifts.Select(s => (s.Day, s.Start.Hours, s.End.Hours)));
        }

        [Fact]
        public void PatternIsGroupedBackByDay()
        {
            // Wednesday sits between Monday's two shifts here, yet both come back as one Monday
            // entry, in input order.
            var pattern = new Pattern
            {
                SchoolShifts = new List<Shift>
                {
                    new Shift { Day = DayOfWeek.Monday, Start = TimeSpan.FromHours(8), End = TimeSpan.FromHours(10) },
                    new Shift { Day = DayOfWeek.Wednesday, Start = TimeSpan.FromHours(9), End = TimeSpan.FromHours(11) },
                    new Shift { Day = DayOfWeek.Monday, Start = TimeSpan.FromHours(13), End = TimeSpan.FromHours(15) }
                }
            };

            var schedule = Mapper.Map<Pattern, EmployeeSchoolSchedule>(pattern);

            Assert.Equal(
                new[] { (DayOfWeek.Monday, "8-10 13-15"), (DayOfWeek.Wednesday, "9-11") },
                schedule.SchoolDays.Select(d => (d.Day, string.Join(" ", d.Shifts.Select(s => $"{s.Start.Hours}-{s.End.Hours}")))));
        }

        [Fact]
        public void ReplacementResponseSendsOnlyTheId()
        {
            var eligible = new EligibleReplacementShift
            {
                ReplacementId = 42,
                RequesterEmployeeName = "Colleague",
                StartTime = new DateTime(2027, 1, 4, 8, 0, 0),
                TaskId = 5,
                ResponseState = Entities.Schedule.ReplacementResponseState.Accepted,
                Year = 2027
            };

            var detail = Mapper.Map<EligibleReplacementShift, EmployeeReplacementShiftDetail>(eligible);

            Assert.Equal(42, detail.Id);
            // Only ReplacementId reaches Id, and the other fields stay at their defaults, so
            // ResponseState reads NotResponded although the source is Accepted. The two
            // ReplacementResponseState enums come from different namespaces, and the cast to
            // string gives the null a type so the tuple can be built.
            Assert.Equal(((string)null, default(DateTime), 0L, WebApi.Contract.Replacement.ReplacementResponseState.NotResponded, (short)0),
                (detail.EmployeeName, detail.Date, detail.TaskId, detail.ResponseState, detail.Year));
        }
    }
}
