/*
 * Collects school shifts and a user-chosen date range, then registers them on the server as one
 * Pattern. Setting the start or end date derives a week number, a year and a schedule boundary
 * (computed by DateTimeHelper with Monday for the start and Sunday for the end), then raises the
 * matching event. A start moved past the end drags the end along with it. Adding or removing a
 * shift updates CanRegister before SchoolScheduleShiftsMutationCompleted fires, and
 * RegisterSchoolSchedule posts NewPattern and passes the returned schedules to
 * RegistrationCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;


namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule
{
    public class RegistrationViewModel : SchoolScheduleModel
    {
        private DateTime _userStartDate;
        private DateTime _userEndDate;
        /// <summary>
        /// Year that goes with StartWeek, returned together with the week by GetIsoWeekAndYear
        /// rather than read from the date.
        /// </summary>
        private short _startYear;
        private short _endYear;
        private readonly SchoolScheduleService _schoolScheduleService;
        public DateTime MinimumStartDate { get; set; }
        public DateTime MaximumDate { get; private set; }
        public event EventHandler UserStartDateChanged;
        protected virtual void OnUserStartDateChanged()
        {
            EventHandler handler = UserStartDateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        public DateTime SchoolScheduleStartDate { get; set; }

        public DateTime SchoolScheduleEndDate { get; set; }

        public event EventHandler UserEndDateChanged;
        protected virtual void OnUserEndDateChanged()
        {
            EventHandler handler = UserEndDateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public short StartWeek { get; private set; }

        public short EndWeek { get; private set; }

        public event EventHandler SchoolScheduleShiftsMutationCompleted;
        protected virtual void SchoolScheduleShiftsMutateCompleted()
        {
            EventHandler handler = SchoolScheduleShiftsMutationCompleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a new Pattern on every read from the current fields; SchoolShifts is passed as
        /// the current sequence and is not copied here.
        /// </summary>
        public Pattern NewPattern
        {
            get
            {
                return new Pattern
                {
                    StartDate = SchoolScheduleStartDate,
                    EndDate = SchoolScheduleEndDate,
                    SchoolShifts = this.SchoolShifts,
                    StartWeek = StartWeek,
                    EndWeek = EndWeek,
                    StartYear = _startYear,
                    EndYear = _endYear
                };
            }
        }

        public event EventHandler CanRegisterChanged;
        public event EventHandler<IList<Pattern>> RegistrationCompleted;

        protected virtual void OnRegistrationCompleted(IList<Pattern> registeredPatterns)
        {
            var handler = RegistrationCompleted;
            if (handler != null) handler(this, registeredPatterns);
        }

        private bool _canRegister = true;
        public bool CanRegister
        {
            get { return _canRegister; }
            private set
            {
                if (value != _canRegister)
                {
                    _canRegister = value;
                    OnCanRegisterChanged();
                }
            }
        }
        protected virtual void OnCanRegisterChanged()
        {
            EventHandler handler = CanRegisterChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public DateTime UserStartDate
        {
            get { return _userStartDate; }
            set
            {
                // Values before MinimumStartDate are dropped silently: no field changes and no
                // event fires, so callers must read UserStartDate back to see whether it took.
                if (_userStartDate != value && value >= MinimumStartDate)
                {
                    _userStartDate = value;
                    CalculateWeekStartDate();
                }
            }
        }

        public DateTime UserEndDate
        {
            get { return _userEndDate; }
            set
            {
                // Only dates on or after the current start are accepted; earlier ones are ignored
                // without an event.
                if (_userEndDate != value && value >= _userStartDate)
                {
                    _userEndDate = value;
                    CalculateWeekEndDate();
                }
            }
        }

        #region Initialization

        public RegistrationViewModel()
        {
            _schoolScheduleService = new SchoolScheduleService(UserAccount.AccessToken);
            MinimumStartDate = DateTimeHelper.GetNextDay(DayOfWeek.Monday, DateTime.Today.AddDays(1));
            MaximumDate = DateTime.Today.AddYears(2);
        }

        public void SetInitialValues()
        {
            // Order matters: the start is set first because the end setter rejects dates before
            // the start. Trace: the start setter runs CalculateWeekStartDate, which finds the
            // default end (DateTime.MinValue) earlier and copies the start into it, so the next
            // line assigns an equal value and does nothing.
            UserStartDate = MinimumStartDate;
            UserEndDate = MinimumStartDate;

            //Disable registration button until new schedule is verified
            CanRegister = false;
        }

        #endregion

        #region SchoolSchedule

        /// <summary>
        /// Mutate, then update CanRegister, then notify, so handlers of
        /// SchoolScheduleShiftsMutationCompleted read the new SchoolShiftsByDay and CanRegister.
        /// </summary>
        public void InsertSchoolShift(Shift shiftToInsert)
        {
            AddSchoolShift(shiftToInsert);
            DetermineCanRegister();
            SchoolScheduleShiftsMutateCompleted();
        }

        public void RemoveSchoolShift(Shift shift)
        {
            DeleteShift(shift);
            DetermineCanRegister();

            SchoolScheduleShiftsMutateCompleted();
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Async void: no result reaches the caller except through RegistrationCompleted with the
        /// returned schedules; IsBusy brackets the request.
        /// </summary>
        public async void RegisterSchoolSchedule()
        {
            IsBusy = true;

            if (ValidateEmployee())
            {
                var patternWebApi = Mapper.Map<Pattern, EmployeeSchoolSchedule>(NewPattern);

                var result =
                    await
                        _schoolScheduleService.RegisterEmployeeSchedule(this.PublicationUrl, this.EmployeeId.Value,
                            patternWebApi);

                if (ValidateResult(result))
                {
                    var schedules = Mapper.Map<IEnumerable<EmployeeSchoolSchedule>, IList<Pattern>>(result.Value.SchoolSchedules);

                    if (schedules != null) 
                        OnRegistrationCompleted(schedules);
                }
            }

            IsBusy = false;
        }

        private void CalculateWeekStartDate()
        {
            short week, year;
            // Note the out order: year first, then week.
            _userStartDate.GetIsoWeekAndYear(out year, out week);
            StartWeek = week;
            this._startYear = year;

            SchoolScheduleStartDate = DateTimeHelper.GetPreviousDay(DayOfWeek.Monday, _userStartDate);

            // Raised after the week, year and schedule start are updated, so handlers see
            // consistent derived values.
            OnUserStartDateChanged();

            // Pulling the end along goes through the UserEndDate setter, so CalculateWeekEndDate
            // runs and UserEndDateChanged fires after UserStartDateChanged.
            if (UserEndDate < UserStartDate)
            {
                UserEndDate = UserStartDate;
            }
        }

        private void CalculateWeekEndDate()
        {
            short week, year;
            _userEndDate.GetIsoWeekAndYear(out year, out week);
            EndWeek = week;
            this._endYear = year;

            SchoolScheduleEndDate = DateTimeHelper.GetNextDay(DayOfWeek.Sunday, _userEndDate);

            OnUserEndDateChanged();
        }

        private void DetermineCanRegister()
        {
            // Registration is allowed as soon as one shift exists; removing the last one disables
            // it again.
            CanRegister = SchoolShifts.Any();
        }

        #endregion
    }
}
