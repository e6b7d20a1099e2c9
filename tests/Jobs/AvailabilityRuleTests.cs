using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Phone;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit;
using DalvoLio.WMS.Publication.Mobile.UI.Tests;
using Xunit;
using Availability = DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability.Availability;
using Freizeit = DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The rules under the availability and Freizeit screens: the maintain models' times, the merged span and the Freizeit order.
    /// </summary>
    [Collection("Device")]
    public class AvailabilityRuleTests
    {
        private static readonly TimeSpan Quarter = TimeSpan.FromMinutes(15);

        private static dynamic MaintainModel(string kind)
        {
            ModelTestEnvironment.SignIn(ModelTestEnvironment.RefusedUrl());
            return kind == "Availability" ? new AvailabilityMaintainViewModel() : new FreizeitMaintainViewModel();
        }

        private static TimeSpan Time(string hhmm) => TimeSpan.Parse(hhmm, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// A new start sets the minimum end a quarter later; the end moves there only when it is not after the start.
        /// </summary>
        [Theory]
        [InlineData("Availability", "10:00", "10:15")]
        [InlineData("Availability", "11:00", "11:00")]
        [InlineData("Freizeit", "10:00", "10:15")]
        [InlineData("Freizeit", "11:00", "11:00")]
        public void StartKeepsTheEndAQuarterAfterIt(string kind, string end, string expectedEnd)
        {
            var model = MaintainModel(kind);
            model.EndTime = Time(end);

            model.StartTime = Time("10:00");

            Assert.Equal((Time("10:15"), Time(expectedEnd)), ((TimeSpan)model.MinimumEndTime, (TimeSpan)model.EndTime));
        }

        [Theory]
        [InlineData("Availability")]
        [InlineData("Freizeit")]
        public void ResetGivesTheDefaultsBack(string kind)
        {
            var model = MaintainModel(kind);
            model.StartTime = Time("20:00");
            model.EndTime = Time("22:00");
            model.AllDay = true;
            if (kind == "Availability") model.RegistrationDay = DayOfWeek.Friday; else model.RegistrationDate = DateTime.Today.AddDays(3);

            model.Reset();

            Assert.Equal((TimeSpan.Zero, Time("23:45"), Quarter, false, Time("23:30"), Time("23:45")),
                ((TimeSpan)model.StartTime, (TimeSpan)model.EndTime, (TimeSpan)model.MinimumEndTime, (bool)model.AllDay, (TimeSpan)model.MaxStartTime, (TimeSpan)model.MaxEndTime));
            Assert.Equal(kind == "Availability" ? DayOfWeek.Monday : (object)DateTime.Today, (object)(kind == "Availability" ? model.RegistrationDay : model.RegistrationDate));
        }

        /// <summary>
        /// Merging a new 12:00–19:00 into Saturday's 09:00–13:00 and 14:00–18:00 keeps the first entry's id, from the
        /// earliest start to the latest end (the new entry's), and deletes the other on the server.
        /// </summary>
        [Fact]
        public async Task MergeSpansTheEarliestStartToTheLatestEnd()
        {
            await using var session = await DeviceSession.StartAsync();
            var saturday = session.Store.Find(1001).Availability.Where(a => a.Day == DayOfWeek.Saturday).OrderBy(a => a.StartTime)
                .Select(a => new Availability { Id = a.EmployeeAvailabilityId, Day = a.Day, Start = a.StartTime, End = a.EndTime }).ToList();
            var firstId = saturday[0].Id;
            var model = new AvailabilityMaintainViewModel();
            model.Availability = new Availability { Day = DayOfWeek.Saturday, Start = Time("12:00"), End = Time("19:00") };
            IList<Availability> answer = null;
            model.RegistrationCompleted += (s, list) => answer = list;

            UiThread.Instance.Run(() => model.MergeAvailabilities(saturday), TimeSpan.FromSeconds(30));

            var kept = session.Store.Find(1001).Availability.Where(a => a.Day == DayOfWeek.Saturday).ToList();
            Assert.Equal((firstId, Time("09:00"), Time("19:00")), (kept.Single().EmployeeAvailabilityId, kept.Single().StartTime, kept.Single().EndTime));
            Assert.Equal((Time("09:00"), Time("19:00")), answer.Where(a => a.Day == DayOfWeek.Saturday).Select(a => (a.Start, a.End)).Single());
        }

        [Fact]
        public void FreizeitIsOrderedByDateThenStart()
        {
            ModelTestEnvironment.Start();
            var model = new FreizeitOverviewViewModel();
            var today = DateTime.Today;

            model.SetFreizeit(new[] { (2, 8), (0, 14), (2, 7), (0, 9) }
                .Select(f => new Freizeit { Date = today.AddDays(f.Item1), Start = TimeSpan.FromHours(f.Item2), End = TimeSpan.FromHours(f.Item2 + 1) }).ToList());

            Assert.Equal(new[] { (0, 9), (0, 14), (2, 7), (2, 8) }, model.FreizeitList.Select(f => ((f.Date - today).Days, f.Start.Hours)));
        }
    }
}
