/*
 * Edits a single Freizeit entry and sends add, update and delete requests for it through
 * FreizeitService. The StartTime, EndTime and RegistrationDate properties read and write the
 * wrapped Freizeit object directly, so that object must exist before Reset runs in the
 * constructor. Changing StartTime recomputes MinimumEndTime and may push EndTime later, and each
 * change raises its own event. After a successful add, update or delete, the returned list of
 * entries is mapped back to entities and handed out through RegistrationCompleted. The first
 * mutation date is fetched once, asynchronously, when the view model is built.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.Freizeit;
using System.Threading.Tasks;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit
{
    public class FreizeitMaintainViewModel : FreizeitModel
    {
        private readonly FreizeitService _freizeitService;
        private Entities.Freizeit.Freizeit _freizeit;
        private TimeSpan _minimumEndTime;
        private bool _allDay;

        public FreizeitMaintainViewModel()
        {
            // Created before Reset, whose property setters read and write this object; without it
            // they would throw NullReferenceException.
            _freizeit = new Entities.Freizeit.Freizeit();
            _freizeitService = new FreizeitService(UserAccount.AccessToken);
            Reset();
            // Not awaited: the constructor returns before the server answers, so FirstMutationDate
            // keeps its default until FirstMutationDateChanged fires.
            GetFirstMutationDate();
        }

        private async void GetFirstMutationDate()
        {
            // Runs from the constructor, so without an employee the coded error is raised before
            // EmployeeId.Value is read.
            if (!ValidateEmployee())
                return;

            var result = await _freizeitService.GetEmployeeFirstMutationDate(PublicationUrl, EmployeeId.Value);
            if (ValidateResult(result))
            {
                FirstMutationDate = result.Value;
                OnFirstMutationDateChanged();
            }
        }

        public Entities.Freizeit.Freizeit Freizeit { 
            get { return _freizeit;  }
            // Swapping the entity recomputes MinimumEndTime from its start, but raises no
            // StartTimeChanged, EndTimeChanged or RegistrationDateChanged, so views bound to those
            // must be refreshed separately.
            set { _freizeit = value; CalculateMinimumEndTime(); }
        } 

        public DateTime FirstMutationDate { get; set; }

        public event EventHandler StartTimeChanged;
        protected void OnStartTimeChanged()
        {
            StartTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler EndTimeChanged;
        protected void OnEndTimeChanged()
        {
            EndTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RegistrationDateChanged;
        protected void OnRegistrationDateChanged()
        {
            RegistrationDateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler FirstMutationDateChanged;
        protected void OnFirstMutationDateChanged()
        {
            FirstMutationDateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler MinimumEndTimeChanged;
        protected void OnMinimumEndTimeChanged()
        {
            MinimumEndTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        public TimeSpan MaxStartTime { get; private set; }

        public TimeSpan MinStartTime { get; private set; }

        public TimeSpan MaxEndTime { get; private set; }

        public DateTime RegistrationDate
        {
            get { return Freizeit.Date; }
            set
            {
                if (Freizeit.Date != value)
                {
                    Freizeit.Date = value;
                    OnRegistrationDateChanged();
                }
            }
        }

        /// <summary>
        /// Only stored here and reported through AllDayChanged; nothing in this class changes the
        /// times when it is set.
        /// </summary>
        public bool AllDay
        {
            get { return _allDay; }
            set
            {
                if (_allDay != value)
                {
                    _allDay = value;
                    OnAllDayChanged();
                }
            }
        }

        public TimeSpan EndTime
        {
            get { return Freizeit.End; }
            set
            {
                if (Freizeit.End != value)
                {
                    Freizeit.End = value;
                    OnEndTimeChanged();
                }
            }
        }

        public TimeSpan StartTime
        {
            get { return Freizeit.Start; }
            set
            {
                if (Freizeit.Start != value)
                {
                    Freizeit.Start = value;
                    OnStartTimeChanged();

                    // Runs after StartTimeChanged, so handlers of that event still see the old
                    // MinimumEndTime and EndTime.
                    CalculateEndTime();
                }
            }
        }

        public TimeSpan MinimumEndTime
        {
            get { return _minimumEndTime; }
            set
            {
                if (_minimumEndTime != value)
                {
                    _minimumEndTime = value;
                    OnMinimumEndTimeChanged();
                }
            }
        }

        public void Reset()
        {
            StartTime = TimeSpan.Zero;
            EndTime = new TimeSpan(23, 45, 00);
            RegistrationDate = DateTime.Today;

            // These limits are only exposed for the view; no setter in this class clamps to them.
            MaxStartTime = new TimeSpan(23, 30, 00);
            MaxEndTime = new TimeSpan(23, 45, 00);

            MinStartTime = TimeSpan.Zero;
            // Set explicitly because the StartTime assignment above raises nothing and skips
            // CalculateEndTime when the start is already zero; with a 15-minute interval this
            // gives 00:15.
            MinimumEndTime = Freizeit.Start.Add(new TimeSpan(00, ViewModelConstants.SupportedMinuteIntervals, 00));
            AllDay = false;
        }

        public event EventHandler<IList<Entities.Freizeit.Freizeit>> RegistrationCompleted;
        protected virtual void OnRegistrationCompleted(IList<Entities.Freizeit.Freizeit> registeredFreizeit)
        {
            RegistrationCompleted?.Invoke(this, registeredFreizeit);
        }

        #region CalculateTimes
        private void CalculateEndTime()
        {
            CalculateMinimumEndTime();
            // The end is only bumped when it is less than 15 minutes after the start, so an
            // existing later end survives a start change.
            if (EndTime < MinimumEndTime)
            {
                EndTime = MinimumEndTime;
            }
        }

        public void CalculateMinimumEndTime()
        {
            // Example with a 15-minute interval: a start of 08:00 gives 08:15. TimeSpan.Add does
            // not wrap at midnight, so the sum can exceed one day.
            MinimumEndTime = StartTime.Add(new TimeSpan(00, ViewModelConstants.SupportedMinuteIntervals, 00));
        }
        #endregion

        public event EventHandler AllDayChanged;
        protected virtual void OnAllDayChanged()
        {
            AllDayChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Async void: callers cannot await it and learn the outcome only through
        /// RegistrationCompleted, which receives the list the server returns after the delete.
        /// </summary>
        public async void DeleteFreizeit(Entities.Freizeit.Freizeit freizeit)
        {
            IsBusy = true;

            if (ValidateEmployee())
            {
                // freizeit must be non-null; only its Id is sent.
                var result = await _freizeitService.DeleteFreizeit(PublicationUrl, EmployeeId.Value, freizeit.Id);



                if (ValidateResult(result))
                {
                    var freizeits = Mapper.Map<IEnumerable<EmployeeFreizeit>, IList<Entities.Freizeit.Freizeit>>(result.Value);

                    if (freizeits != null)
                        OnRegistrationCompleted(freizeits);
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Unlike the other requests, this skips ValidateEmployee and leaves IsBusy untouched, so
        /// EmployeeId must already hold a value. Returns true whenever the result validates, even
        /// if mapping yields null and no event is raised.
        /// </summary>
        public async Task<bool> UpdateFreizeit(Entities.Freizeit.Freizeit freizeit)
        {
            var freizeitWebApi = Mapper.Map<Entities.Freizeit.Freizeit, EmployeeFreizeit>(freizeit);

            var result = await _freizeitService.UpdateFreizeit(PublicationUrl, EmployeeId.Value, freizeitWebApi);

            if (ValidateResult(result))
            {
                var freizeits = Mapper.Map<IEnumerable<EmployeeFreizeit>, IList<Entities.Freizeit.Freizeit>>(result.Value);

                if (freizeits != null)
                    OnRegistrationCompleted(freizeits);
                return true;
            }

            return false;
        }

        public async Task<bool> SaveNewFreizeit()
        {
            if (ValidateEmployee())
            {
                // Sends the entity being edited (the Freizeit property); the time and date
                // properties write into this same object, so it already holds the values they
                // show.
                var freizeitWebApi = Mapper.Map<Entities.Freizeit.Freizeit, EmployeeFreizeit>(Freizeit);

                var result = await _freizeitService.AddFreizeit(PublicationUrl, EmployeeId.Value, freizeitWebApi);

                if (ValidateResult(result))
                {
                    var freizeits = Mapper.Map<IEnumerable<EmployeeFreizeit>, IList<Entities.Freizeit.Freizeit>>(result.Value);

                    if (freizeits != null)
                        OnRegistrationCompleted(freizeits);

                    return true;
                }
            }

            return false;
        }
    }
}
