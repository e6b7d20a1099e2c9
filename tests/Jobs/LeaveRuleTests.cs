extern alias server;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Phone;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Tests;
using Xunit;
using LeaveBalanceTask = server::DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance.LeaveBalanceTask;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The rules the leave screens rest on: the balance totals, the time picker's clamping and rounding,
    /// and the note's remaining characters.
    /// </summary>
    [Collection("Device")]
    public class LeaveRuleTests
    {
        private static LeaveBalanceTask LeaveTask(double amount, bool isDays) => new LeaveBalanceTask
        {
            IsDays = isDays,
            TotalDuration = isDays ? TimeSpan.FromDays(amount) : TimeSpan.FromHours(amount),
            Mutations = new List<server::DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance.LeaveBalanceMutation>()
        };

        /// <summary>
        /// Tasks of 8h, 16h and 2 days give 24h and 2 days; the indicative total adds the requested leave
        /// to the balance of its own unit, and what is still to build up only in hours. A second load
        /// gives the same totals.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task BalanceTotalsKeepHoursAndDaysApart(bool indicativeInDays)
        {
            await using var session = await DeviceSession.StartAsync(store =>
            {
                var anna = store.Find(1001);
                anna.LeaveInDays = indicativeInDays;
                anna.LeaveBuildUpPerWeek = 7;
                anna.LeaveTasks.Clear();
                anna.LeaveTasks.AddRange(new[] { LeaveTask(8, false), LeaveTask(16, false), LeaveTask(2, true) });
            });
            var viewModel = new LeaveViewModel();

            for (var load = 0; load < 2; load++)
            {
                UiThread.Instance.Run(viewModel.GetEmployeeLeaveBalance, TimeSpan.FromSeconds(30));

                Assert.Equal((TimeSpan.FromHours(24), TimeSpan.FromDays(2), true), (viewModel.CurrentLeaveBalance, viewModel.CurrentLeaveBalanceInDays, viewModel.HasLeaveInDays));
                Assert.NotEqual(TimeSpan.Zero, viewModel.RequestedLeave);
                Assert.Equal(indicativeInDays
                    ? TimeSpan.FromDays(2) + viewModel.RequestedLeave
                    : TimeSpan.FromHours(24) + viewModel.ToBuildUpLeave + viewModel.RequestedLeave, viewModel.TotalLeaveBalance);
            }
        }

        /// <summary>
        /// Picked times are clamped to MinTime..MaxTime as they are, else rounded to the quarter: the
        /// start earlier, the end later (into the next hour).
        /// </summary>
        [Theory]
        [InlineData(TimeRoundingBehavior.Earlier, 10, 7, "10:00")]
        [InlineData(TimeRoundingBehavior.Later, 10, 52, "11:00")]
        [InlineData(TimeRoundingBehavior.Later, 10, 30, "10:30")]
        [InlineData(TimeRoundingBehavior.Later, 23, 52, "23:45")]
        [InlineData(TimeRoundingBehavior.Earlier, 6, 0, "07:10")]
        public void TimePickerClampsElseRoundsToTheQuarter(TimeRoundingBehavior rounding, int hour, int minute, string expected)
        {
            var picker = new IntervalTimePicker(TimeSpan.FromHours(12), rounding) { MinTime = new TimeSpan(7, 10, 0) };

            picker.OnTimeSet(null, hour, minute);

            Assert.Equal(TimeSpan.Parse(expected), picker.SelectedTime);
        }

        /// <summary>
        /// The note may hold 141 characters; the count goes below zero past that, and an emptied note has
        /// all of them again. Each change is announced.
        /// </summary>
        [Theory]
        [InlineData(150, -9)]
        [InlineData(null, 141)]
        public void NoteCountsItsRemainingCharacters(int? length, int remaining)
        {
            ModelTestEnvironment.SignIn(ModelTestEnvironment.RefusedUrl());
            var viewModel = new LeaveViewModel { LeaveRequestDescription = "Dentist" };
            var announced = 0;
            viewModel.YetToAllowLeaveRequestDescriptionCharactersChanged += (sender, e) => announced++;

            viewModel.LeaveRequestDescription = length.HasValue ? new string('x', length.Value) : null;

            Assert.Equal((remaining, 1), (viewModel.YetToAllowLeaveRequestDescriptionCharacters, announced));
        }
    }
}
