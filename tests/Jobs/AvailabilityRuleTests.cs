using System;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit;
using Xunit;
using Freizeit = DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The rules under the availability and Freizeit screens: the maintain models' times and the Freizeit order.
    /// </summary>
    [Collection("Device")]
    public class AvailabilityRuleTests
    {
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
