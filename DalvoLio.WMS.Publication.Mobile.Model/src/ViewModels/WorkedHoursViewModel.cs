/*
 * Loads the weeks for which an employee's worked hours exist, and the hours for one chosen week.
 * GetAvailableWorkedHours fills AvailablePeriods, newest first. GetWorkedHours then needs a year
 * and week that match one of those periods before it fetches that week's days, sorted by start
 * time. Both methods are async void and report through their completion events, and the totals and
 * the per-day grouping are recomputed from the stored list on every read.
 */
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.WorkedHours;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.WorkedHours;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using RemoteContract = DalvoLio.WMS.Publication.WebApi.Contract;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class WorkedHoursViewModel : BaseViewModel
    {
        /// <summary>
        /// Set to an empty list in the constructor and replaced with a new list on error responses
        /// and resets.
        /// </summary>
        IList<WorkedHoursOnDay> _workedHours;

        readonly WorkedHoursService _workedHoursService;

        public IList<Period> AvailablePeriods { get; private set; }

        public Period SelectedPeriod { get; private set; }

        public bool HasMultipleWeeks
        {
            get { return AvailablePeriods.Count > 1; }
        }

        public IList<WorkedHoursOnDay> WorkedHours
        {
            get { return _workedHours; }
        }

        /// <summary>
        /// Groups entries by the calendar date of StartTime, so two shifts starting on the same day
        /// share one key; a new lookup is built on every read.
        /// </summary>
        public ILookup<DateTime, WorkedHoursOnDay> WorkedHoursByDay
        {
            get { return _workedHours.ToLookup(s => s.StartTime.Date); }
        }

        public TimeSpan TotalWorkedHours
        {
            // Sums the ticks and rebuilds a TimeSpan, so entries of 7:30 and 8:00 give 15:30; an
            // empty list gives zero.
            get { return new TimeSpan(_workedHours.Sum(r => r.WorkedHours.Ticks)); }
        }

        public event EventHandler GetAvailableWorkedHoursCompleted;
        public event EventHandler GetWorkedHoursCompleted;

        public WorkedHoursViewModel()
        {
            AvailablePeriods = new List<Period>();

            _workedHoursService = new WorkedHoursService(UserAccount.AccessToken);

            ResetWorkedHours();
            SetFaqCategory("workedhours");
        }

        public async void GetAvailableWorkedHours()
        {
            // Cleared before validation, so a failed employee or shop check leaves no periods from
            // an earlier call.
            ResetAvailablePeriods();

            if (!ValidateEmployee() || !ValidateShop())
                return;

            IsBusy = true;
            
            HttpValuedResult<AvailableWorkedHoursPeriods> availableWorkedHoursReponse = await _workedHoursService.GetAvailableWorkedHours(PublicationUrl, ShopId.Value, EmployeeId.Value);

            // An error response yields an empty period list and still raises the completion event.
            if (availableWorkedHoursReponse.HasError)
            {
                AvailablePeriods = new List<Period>();
                IsBusy = false;
                OnGetAvailableWorkedHoursCompleted();
                return;
            }

            if (ValidateResult(availableWorkedHoursReponse))
            {
                List<Period> periods = new List<Period>();

                // Null and empty Periods are treated alike and leave the list empty.
                if (availableWorkedHoursReponse.Value.Periods?.Any() == true)
                {
                    List<Period> remotePeriods = Mapper.Map<IEnumerable<RemoteContract.Period>, List<Period>>(availableWorkedHoursReponse.Value.Periods);
                    periods.AddRange(remotePeriods);
                }

                // Sorted by DateFrom descending, so the most recent period comes first.
                AvailablePeriods = periods.OrderByDescending(p => p.DateFrom).ToList();
                // IsBusy is cleared here only when there are no periods; otherwise it stays set,
                // and the next GetWorkedHours clears it once a week is loaded.
                if (!AvailablePeriods.Any())
                    IsBusy = false;
                OnGetAvailableWorkedHoursCompleted();
            }
        }

        public async void GetWorkedHours(short year, byte week)
        {
            // Single throws unless exactly one available period matches both year and week, so
            // this must follow a completed GetAvailableWorkedHours.
            SelectedPeriod = AvailablePeriods.Single(p => p.WeekNumber == week && p.Year == year);
            
            if (!ValidateEmployee())
                return;

            IsBusy = true;
            
            HttpValuedResult<EmployeeWorkedHours> workedHoursReponse = await _workedHoursService.GetEmployeeWorkedHours(PublicationUrl, EmployeeId.Value, year, week);

            if (workedHoursReponse.HasError)
            {
                // On an error response the hours become empty and the event still fires, so the
                // view can update.
                _workedHours = new List<WorkedHoursOnDay>();
                IsBusy = false;
                OnGetWorkedHoursCompleted();
                return;
            }

            if (ValidateResult(workedHoursReponse))
            {
                var workedHours = Mapper.Map<IEnumerable<EmployeeWorkedHoursOnDay>, IList<WorkedHoursOnDay>>(workedHoursReponse.Value.WorkedHoursPerDay).ToList();
                _workedHours = workedHours.OrderBy(s => s.StartTime).ToList();
            }
            else
                ResetWorkedHours();
            
            IsBusy = false;
            OnGetWorkedHoursCompleted();
        }

        private void ResetWorkedHours()
        {
            _workedHours = new List<WorkedHoursOnDay>();
        }

        private void ResetAvailablePeriods()
        {
            AvailablePeriods = new List<Period>();
        }
        
        protected virtual void OnGetAvailableWorkedHoursCompleted()
        {
            GetAvailableWorkedHoursCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnGetWorkedHoursCompleted()
        {
            GetWorkedHoursCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Compares against the last entry, which after the sort in GetWorkedHours has the latest
        /// start time; Last throws when WorkedHours is empty.
        /// </summary>
        public bool IsLastInWeek(DateTime startTime)
        {
            return WorkedHours.Last().StartTime == startTime;
        }
    }
}
