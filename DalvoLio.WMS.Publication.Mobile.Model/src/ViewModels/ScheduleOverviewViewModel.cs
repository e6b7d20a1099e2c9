/*
 * Loads an employee's published schedule periods and a chosen week's shifts, merges replacement
 * information into those shifts, and exposes filtered views of them for display.
 * GetAvailableSchedules fills AvailablePeriods and picks a default period. GetSchedule must then
 * be given a week and year from that list, and it replaces the shared _shifts list.
 * RequestReplacement and RespondToShift edit _shifts in place and re-sort it. The public
 * operations are async void, so callers learn of completion only through the matching event, which
 * is not raised on most failure paths.
 */
using System;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using System.Collections.Generic;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using System.Linq;
using System.Globalization;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using AutoMapper;
using DalvoLio.WMS.Publication.WebApi.Contract.Schedule;
using DalvoLio.WMS.Publication.WebApi.Contract.Replacement;
using Shift = DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule.Shift;
using ReplacementResponseState = DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule.ReplacementResponseState;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class ScheduleOverviewViewModel : BaseViewModel
    {
        readonly ScheduleService _scheduleService;
		readonly ReplacementService _replacementService;

        /// <summary>
        /// Holds work shifts, pauses and replacement entries together, sorted by StartTime after
        /// each full load or edit; the public views filter pauses out.
        /// </summary>
        IList<Shift> _shifts;

		public ScheduleOverviewViewModel()
		{
			AvailablePeriods = new List<Period>();
            _scheduleService = new ScheduleService(UserAccount.AccessToken);
			_replacementService = new ReplacementService(UserAccount.AccessToken);
			// This flag decides whether GetSchedule also fetches replacement data.
			HasReplacementSubscription = UserAccount.Payload.Subscriptions.Contains("DalvoLio.WMS.Publication.Replacement");

			// Gives _shifts an empty list, so the properties and queries work before any schedule
			// is loaded.
			ResetShifts();

            SetFaqCategory("schedule");
		}

        public bool HasToNotify { get; set; }

		public event EventHandler GetAvailableSchedulesCompleted;
		public event EventHandler GetScheduleCompleted;
		public event EventHandler ReplacementRequestCompleted;
		public event EventHandler ReplacementResponseCompleted;

        public IList<Period> AvailablePeriods { get; private set; }

        public Period PeriodToNotify { get; private set; }
        public Period DefaultPeriod { get; private set; }
        public Period SelectedPeriod { get; private set; }

        public bool HasDefaultPeriod { get; set; }

        public IList<Shift> Shifts
        {
            get
            {
                // Returns a new list on each call, so changes to it do not affect _shifts.
                return _shifts.Where(s => !s.IsPause).ToList();
            }
        }

        public ILookup<DateTime, Shift> ShiftsByDay
        {
            get
            {
                // ToLookup keeps the source order within each day, and _shifts is sorted by start
                // time, so each group is chronological; IsFirstShiftOfDay and IsLastShiftOfDay
                // depend on this.
                return _shifts.Where(p => !p.IsPause).ToLookup(s => s.StartTime.Date);
            }
        }

        public TimeSpan GetPauseDurationByDay(DateTime day)
        {
            var breaks = _shifts.Where(s => s.StartTime.Date == day.Date && s.IsPause);

            if (breaks.Any())
            {
                // Sums the pause lengths in ticks, for example 12:00–12:30 plus 15:00–15:15 gives
                // 45 minutes.
                return new TimeSpan(breaks.Aggregate(0L, (duration, shift) => duration += (shift.EndTime - shift.StartTime).Ticks));
            }

            return TimeSpan.Zero;
        }

        public IEnumerable<Shift> GetPauseByShift(Shift shift)
        {
            // Only pauses lying wholly inside the shift are returned; a pause crossing either
            // boundary is left out.
            return _shifts.Where(s => s.IsPause && s.StartTime >= shift.StartTime && s.EndTime <= shift.EndTime);
        }

        public bool DayHasPause(DateTime day)
        {
            return _shifts.Any(s => s.IsPause && s.StartTime.Date == day.Date);
        }

        public bool HasMultipleSchedules
        {
            get
            {
                return AvailablePeriods.Count > 1;
            }
        }

        public Shift ShiftToReplace { get; set; }

        public bool HasReplacementSubscription { get; private set; }

        public RequestedReplacementShift DetailRequestedReplacementShift { get; set; }

        protected virtual void OnGetAvailableSchedulesCompleted()
        {
            GetAvailableSchedulesCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnGetScheduleCompleted()
        {
            GetScheduleCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnReplacementRequestCompleted()
        {
            ReplacementRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnReplacementResponseCompleted()
        {
            ReplacementResponseCompleted?.Invoke(this, EventArgs.Empty);
        }

        void ExtractPeriodToNotify()
        {
			string weekNumber;
			string year;

            // Both keys must be present; they are removed once read, so a pending notification is
            // handled only once.
            if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, "ScheduledWeekNumber", out weekNumber) && AppSettings.TryGetCustomValue(AppSettings.SettingsManager, "ScheduledYear", out year))
			{
                HasDefaultPeriod = false;
                DefaultPeriod = null;
				AppSettings.SettingsManager.Remove("ScheduledWeekNumber");
				AppSettings.SettingsManager.Remove("ScheduledYear");

				// Convert throws if the stored text is not numeric or falls outside the byte or
				// short range.
				var weekNumberToNotify = Convert.ToByte(weekNumber, CultureInfo.InvariantCulture);
				var yearToNotify = Convert.ToInt16(year, CultureInfo.InvariantCulture);

				HasToNotify = true;

                // SingleOrDefault throws if two periods share the week and year; when none
                // matches, a period holding only the week and year is built instead.
                var period = AvailablePeriods.SingleOrDefault(p => p.WeekNumber == weekNumberToNotify && p.Year == yearToNotify);
                if (period == null)
                {
                    period = new Period()
                        {
                            WeekNumber = weekNumberToNotify,
                            Year = yearToNotify,
                        };
                }
                
                PeriodToNotify = period;
			}
        }

		public async void GetAvailableSchedules()
		{
            // Cleared before validation, so a failed validation leaves an empty period list.
            ResetAvailablePeriods();

            if (!ValidateEmployee() || !ValidateShop())
                return;

			IsBusy = true;

            var periodsResult = await _scheduleService.GetAvailableSchedules(PublicationUrl, ShopId.Value, EmployeeId.Value);

			// On an invalid result, IsBusy is not reset here and no completion event is raised.
			if (ValidateResult(periodsResult))
			{
				var mappedPeriods = new List<Period>();
				HasDefaultPeriod = false;
				DefaultPeriod = null;

				if (periodsResult.Value.HistoricPeriods != null && periodsResult.Value.HistoricPeriods.Any())
				{
					var historicPeriodsMapped = Mapper.Map<IEnumerable<DalvoLio.WMS.Publication.WebApi.Contract.Period>, List<Period>>(periodsResult.Value.HistoricPeriods);
					mappedPeriods.AddRange(historicPeriodsMapped);
				}

				if (periodsResult.Value.CurrentPeriod != null)
				{
					var currentPeriodMapped = Mapper.Map<DalvoLio.WMS.Publication.WebApi.Contract.Period, Period>(periodsResult.Value.CurrentPeriod);
					mappedPeriods.Add(currentPeriodMapped);

					// The default is the current period if one exists, otherwise the first future
					// period as received; ExtractPeriodToNotify clears it again when a
					// notification is pending.
					HasDefaultPeriod = true;
					DefaultPeriod = currentPeriodMapped;
				}

				if (periodsResult.Value.FuturePeriods != null && periodsResult.Value.FuturePeriods.Any())
				{
					var futurePeriodsMapped = Mapper.Map<IEnumerable<DalvoLio.WMS.Publication.WebApi.Contract.Period>, List<Period>>(periodsResult.Value.FuturePeriods);
					mappedPeriods.AddRange(futurePeriodsMapped);

					if (!HasDefaultPeriod)
					{
						HasDefaultPeriod = true;
						DefaultPeriod = futurePeriodsMapped.First();
					}
				}

				// Sorted by DateFrom whatever order the server used for the three groups.
				AvailablePeriods = mappedPeriods.OrderBy(p => p.DateFrom).ToList();

                // IsBusy stays set when periods exist and is cleared later by GetSchedule.
                if (!AvailablePeriods.Any())
                {
                    IsBusy = false;
                }

                // Runs after AvailablePeriods is assigned so that the notified week can be found
                // in the new list.
                ExtractPeriodToNotify();

                OnGetAvailableSchedulesCompleted();
			}
		}

        void MergeReplacementInfoIntoShifts(List<Shift> shifts, EmployeeReplacement replacements, short year, byte week)
        {
            var now = DateTime.Now;

            // Mark Shifts eligible for replacement 
            foreach (var shift in shifts)
            {
                // A shift is replaceable only if it was worked for the current shop, has the
                // replacement task and starts more than ReplacementRequestHours from now; with 48
                // hours, a shift 50 hours away qualifies and one 47 hours away does not.
                shift.IsReplaceable = ShopId.Value == shift.ShopOrganizationLinkIdWorkedFor && shift.TaskId == replacements.ReplacementTaskId && (shift.StartTime - now).TotalHours > replacements.ReplacementRequestHours;
            }
                
            // Add RequestedReplacements
            foreach (var requestedReplacement in replacements.RequestedShifts)
            {
                // The request's date plus its time of day must equal the shift's full start and
                // end times; SingleOrDefault throws if two shifts match.
                var requestedRepacementShift = shifts.SingleOrDefault(p => p.StartTime == requestedReplacement.Date + requestedReplacement.StartTime && p.EndTime == requestedReplacement.Date + requestedReplacement.EndTime && p.TaskId == requestedReplacement.TaskId && p.DepartmentOrganizationLinkIdWorkedFor == requestedReplacement.DepartmentOrganizationLinkId);

                if (requestedRepacementShift != null)
                {
                    var requestedMappedShift = new RequestedReplacementShift(requestedRepacementShift)
                    {
                        RequestState = Mapper.Map<ReplacementRequestState>(requestedReplacement.State),
                        ReplacementId = requestedReplacement.Id,
                        Year = year,
                        Week = week,
                        RejectionReason = requestedReplacement.RejectionReason
                    };

                    // The swap puts the replacement entry at the end of the list; GetSchedule
                    // re-sorts afterwards.
                    shifts.Remove(requestedRepacementShift);
                    shifts.Add(requestedMappedShift);
                }
            }

            // Append requests eligible for replacement to list
            var eligibleReplacements = Mapper.Map<IEnumerable<EmployeeReplacementShiftDetail>, List<EligibleReplacementShift>>(replacements.EligibleShifts);
            shifts.AddRange(eligibleReplacements);
        }

        public async void GetSchedule(short year, byte week)
        {
            // Single throws if the week is not in AvailablePeriods, so GetAvailableSchedules must
            // have completed first.
            SelectedPeriod = AvailablePeriods.Single(p => p.WeekNumber == week && p.Year == year);

            if (!ValidateEmployee())
                return;

            IsBusy = true;

            var scheduleResult = await _scheduleService.GetEmployeeSchedules(PublicationUrl, EmployeeId.Value, year, week);
            if (ValidateResult(scheduleResult))
            {
                var shifts = Mapper.Map<IEnumerable<DalvoLio.WMS.Publication.WebApi.Contract.Schedule.Shift>, IList<Shift>>(scheduleResult.Value.Shifts).ToList();

                // The shop is validated only when the user has the replacement subscription.
                if (HasReplacementSubscription && ValidateShop())
                {
                    // If the replacement call fails, the shifts are still shown without
                    // replacement data.
                    await GetReplacements(year, week, shifts);
                }

                // Cleanup any state before adding new shifts to avoid state in wrong data
                ResetShifts();
                // Sorting is needed because the merge appends replacement entries at the end.
                _shifts = shifts.OrderBy(s => s.StartTime).ToList();

                IsBusy = false;
                OnGetScheduleCompleted();
            }
            else
            {
                // Unlike the other operations, a failed load still clears the shifts, resets
                // IsBusy and raises the event.
                ResetShifts();
                IsBusy = false;
                OnGetScheduleCompleted();
            }
        }

        private async System.Threading.Tasks.Task GetReplacements(short year, byte week, List<Shift> shifts)
        {
            var getRequestedReplacementsResult = await _replacementService.GetEmployeeReplacement(PublicationUrl, ShopId.Value, EmployeeId.Value, year, week);
            if (ValidateResult(getRequestedReplacementsResult))
            {
                MergeReplacementInfoIntoShifts(shifts, getRequestedReplacementsResult.Value, year, week);
            }
        }

		public async void RequestReplacement(string reason)
		{
            if (!ValidateEmployee() || !ValidateShop())
                return;

			IsBusy = true;

			// ShiftToReplace must be set first; its times are split into a date and times of day,
			// the same form the merge matches on.
			var replacement = new EmployeeReplacementShift
				{
					Reason = reason,
                    Date = ShiftToReplace.StartTime.Date,
                    StartTime = ShiftToReplace.StartTime.TimeOfDay,
                    EndTime = ShiftToReplace.EndTime.TimeOfDay,
			        TaskId = ShiftToReplace.TaskId,
			        DepartmentOrganizationLinkId = ShiftToReplace.DepartmentOrganizationLinkIdWorkedFor 
				};

			// Year and week come from SelectedPeriod, which GetSchedule sets.
			var result = await _replacementService.RegisterEmployeeReplacement(PublicationUrl, ShopId.Value, EmployeeId.Value, SelectedPeriod.Year, SelectedPeriod.WeekNumber, replacement);

			if (ValidateResult(result))
			{
                // The original shift is swapped for a requested entry locally, without reloading,
                // and the list is then re-sorted.
                _shifts.Remove(ShiftToReplace);

                var replacementRequest = new RequestedReplacementShift(ShiftToReplace);
                replacementRequest.RequestState = ReplacementRequestState.Requested;

                _shifts.Add(replacementRequest);

                ShiftToReplace = null;
                _shifts = _shifts.OrderBy(s => s.StartTime).ToList();

				IsBusy = false;
                OnReplacementRequestCompleted();
			}
		}

		public async void RespondToShift(EligibleReplacementShift eligibleReplacementShift)
		{
            if (!ValidateEmployee())
                return;

			IsBusy = true;

			var detail = Mapper.Map<DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule.EligibleReplacementShift, EmployeeReplacementShiftDetail>(eligibleReplacementShift);

            // The caller sets ResponseState before calling; it decides whether the request is sent
            // as an acceptance or a refusal.
            bool accept = eligibleReplacementShift.ResponseState == ReplacementResponseState.Accepted;

			var respondToEligibleRequestResult = await _replacementService.RespondToEligibleRequest(PublicationUrl, ShopId.Value, EmployeeId.Value, eligibleReplacementShift.Year, eligibleReplacementShift.Week, accept, detail);
			if (ValidateResult(respondToEligibleRequestResult))
			{
				if (accept)
				{
					// An accepted shift stays in the list marked pending, while a refused one is
					// removed.
					eligibleReplacementShift.ResponseState = ReplacementResponseState.Accepted;
					eligibleReplacementShift.RequestState = ReplacementRequestState.Pending;
				}
				else
				{
                    _shifts.Remove(eligibleReplacementShift);
                    _shifts = _shifts.OrderBy(s => s.StartTime).ToList();
				}

				IsBusy = false;
                OnReplacementResponseCompleted();
			}
		}

		public bool IsFirstShiftOfDay(Shift shift)
		{
			// Rebuilds the day lookup on each call and compares the shift with the first entry of
			// every day.
			return ShiftsByDay.Any(shiftByDay => shift == shiftByDay.First());
		}

		public bool IsLastShiftOfDay(Shift shift)
		{
			return ShiftsByDay.Any(shiftByDay => shift == shiftByDay.Last());
		}

        public bool IsLastNormalShift(Shift shift)
        {
            // The exact type check leaves out the subclasses added by the replacement merge, so
            // only plain shifts count as the last one of the day.
            var last = Shifts.Where(x => x.StartTime.Date == shift.StartTime.Date && x.GetType() == typeof(Shift)).LastOrDefault();
            if (last == null)
            {
                return false;
            }
 
            return shift == last;
        }

        void ResetShifts()
		{
			ShiftToReplace = null;
			// A new list is assigned rather than the old one cleared, so lists handed out earlier
			// keep their contents.
			_shifts = new List<Shift>();
			DetailRequestedReplacementShift = null;			
		}

        void ResetAvailablePeriods()
        {
            AvailablePeriods = new List<Period>();
        }
    }
}
