/*
 * Holds an employee's school schedule patterns and keeps one of them selected, pushing the
 * selected pattern's shifts into the base model through SetSchoolScheduleShift. Patterns arrive
 * either from the backend through GetSchoolScheduleOverview or from a caller through the public
 * SetSchoolSchedulePatterns. Both paths sort them by StartDate and end in LoadPatterns, which
 * picks a selection and raises GetSchoolScheduleOverviewCompleted. RefreshOverviewFromBackend
 * links the two paths: handing in patterns clears it, so the next GetSchoolScheduleOverview reuses
 * them once without a request and then sets the flag back.
 */
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using RemoteSchoolSchedule = DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule
{
    public class OverviewViewModel : SchoolScheduleModel
    {
        /// <summary>
        /// Read once in the constructor from the "DoNotShowSchoolScheduleNotice" setting, which
        /// defaults to true when unset.
        /// </summary>
        readonly bool _showNotice;
        /// <summary>
        /// Cleared by the first ShowNotice call, so ShowNotice can return true at most once per
        /// view model instance.
        /// </summary>
        bool _firstShowNoticeCheck = true;

        Pattern _selectedPattern;
        readonly List<Pattern> _availablePatterns;

        readonly SchoolScheduleService _schoolScheduleService;

        public bool RefreshOverviewFromBackend { get; set; }

        /// <summary>
        /// Null when nothing is selected or when the selected pattern is no longer in
        /// AvailablePatterns, for example after the list was refilled.
        /// </summary>
        public int? SelectedPatternIndex
        {
            get
            {
                var selectedPatternIndex = AvailablePatterns.IndexOf(SelectedPattern);
                return selectedPatternIndex == -1 ? (int?)null : selectedPatternIndex;
            }
        }

        public Pattern SelectedPattern
        {
            get { return _selectedPattern; }
            // Assigning null leaves the current shifts untouched but still raises
            // SelectedPatternSet.
            set 
            { 
                _selectedPattern = value;
                if (_selectedPattern != null)
                    SetSchoolScheduleShift(_selectedPattern.SchoolShifts);
                OnSelectedPatternSet();
            }
        }

        public IList<Pattern> AvailablePatterns
        {
            get { return _availablePatterns; }
        }

        public bool HasMultiplePatterns
        {
            get { return AvailablePatterns.Count > 1;}
        }

        public event EventHandler SelectedPatternSet;
        public event EventHandler GetSchoolScheduleOverviewCompleted;

        public OverviewViewModel()
        {
            _schoolScheduleService = new SchoolScheduleService(UserAccount.AccessToken);

            _showNotice = AppSettings.SettingsManager.GetValueOrDefault("DoNotShowSchoolScheduleNotice", true);

            _availablePatterns = new List<Pattern>();

            RefreshOverviewFromBackend = true;
        }

        protected virtual void OnGetSchoolScheduleOverviewCompleted()
        {
            GetSchoolScheduleOverviewCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSelectedPatternSet()
        {
            SelectedPatternSet?.Invoke(this, EventArgs.Empty);
        }

        public bool ShowNotice()
        {
            var showNotice = _showNotice && _firstShowNoticeCheck;
            _firstShowNoticeCheck = false;
            return showNotice;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it; they learn of completion from
        /// GetSchoolScheduleOverviewCompleted, which is raised only through LoadPatterns.
        /// </summary>
        public async void GetSchoolScheduleOverview()
        {
            if (!RefreshOverviewFromBackend)
            {
                RefreshOverviewFromBackend = true;
                LoadPatterns();
                return;
            }
            
            // Clears patterns, shifts and selection before validation, so a failed employee check
            // or a failed response leaves an empty overview rather than stale data.
            ResetShifts();
            if (!ValidateEmployee())
                return;

            IsBusy = true;

            var schoolScheduleOverviewResponse = await _schoolScheduleService.GetEmployeeSchoolSchedules(PublicationUrl, EmployeeId.Value);

            if (ValidateResult(schoolScheduleOverviewResponse))
            {
                var remoteSchedules = Mapper.Map<IEnumerable<RemoteSchoolSchedule.EmployeeSchoolSchedule>, IList<Pattern>>(schoolScheduleOverviewResponse.Value.SchoolSchedules);
                // Passing true keeps later calls fetching from the backend.
                SetSchoolSchedulePatterns(remoteSchedules, refreshOverview: true);
                LoadPatterns();
            }

            IsBusy = false;
        }
        
        /// <summary>
        /// Clearing the selection makes LoadPatterns pick the first pattern, the one with the
        /// earliest StartDate, and the false flag makes the next GetSchoolScheduleOverview skip the
        /// backend once.
        /// </summary>
        public void SetSchoolSchedulePatterns(IList<Pattern> patterns)
        {
            SetSchoolSchedulePatterns(patterns, refreshOverview: false);
            SelectedPattern = null;
            LoadPatterns();
        }

        private void SetSchoolSchedulePatterns(IList<Pattern> patterns, bool refreshOverview)
        {
            if (patterns == null)
                throw new ArgumentNullException(nameof(patterns));

            _availablePatterns.Clear();
            // Example: patterns starting in March and in January are stored January first, so
            // January becomes the default selection.
            _availablePatterns.AddRange(patterns.OrderBy(r => r.StartDate));
            RefreshOverviewFromBackend = refreshOverview;
        }

        private void ResetShifts()
        {
            _availablePatterns.Clear();
            SetSchoolScheduleShift(Enumerable.Empty<Entities.SchoolSchedule.Shift>().ToList());
            SelectedPattern = null;
        }

        /// <summary>
        /// With no patterns nothing is selected, yet the completion event is still raised so
        /// listeners can show an empty state.
        /// </summary>
        private void LoadPatterns()
        {
            if (AvailablePatterns.Any())
            {
                if (!SelectedPatternIndex.HasValue)
                {
                    SelectedPattern = AvailablePatterns[0];
                    SetSchoolScheduleShift(SelectedPattern.SchoolShifts);
                }
                else
                {
                    // Re-assigning the pattern at its own index keeps the same selection while
                    // re-raising SelectedPatternSet and refreshing the shifts.
                    SelectedPattern = AvailablePatterns[SelectedPatternIndex.Value];
                    SetSchoolScheduleShift(SelectedPattern.SchoolShifts);
                }
            }

            OnGetSchoolScheduleOverviewCompleted();
        }
    }
}
