using System;
using System.Globalization;
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    public class LeaveRegistrationTests
    {
        /// <summary>
        /// An all-day request may start and end on one date; a timed one needs its end after its
        /// start. A request that passes goes to the server, here unreachable.
        /// </summary>
        [Theory]
        [InlineData(true, "2027-03-01", "2027-03-01", ErrorConstants.HostNotReachable)]
        [InlineData(true, "2027-03-02", "2027-03-01", 10005)]
        [InlineData(false, "2027-03-01 10:00", "2027-03-01 10:00", 10005)]
        [InlineData(false, "2027-03-01 09:00", "2027-03-01 10:00", ErrorConstants.HostNotReachable)]
        public async Task RegistrationNeedsItsEndAfterItsStart(bool allDay, string start, string end, int expectedError)
        {
            ModelTestEnvironment.SignIn(ModelTestEnvironment.RefusedUrl());
            var viewModel = new LeaveViewModel();
            var firstError = new TaskCompletionSource<int>();
            viewModel.CodedErrorOccurred += (sender, e) => firstError.TrySetResult(e.ErrorCode);

            viewModel.AllDay = allDay;
            viewModel.StartTime = DateTime.Parse(start, CultureInfo.InvariantCulture);
            viewModel.EndTime = DateTime.Parse(end, CultureInfo.InvariantCulture);
            viewModel.RegisterEmployeeLeaveRequest();

            Assert.Equal(expectedError, await firstError.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }
    }
}
