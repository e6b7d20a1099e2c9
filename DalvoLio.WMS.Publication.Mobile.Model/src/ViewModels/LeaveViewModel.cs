/*
 * Drives a leave screen with two parts: a leave balance overview, and a list of leave requests
 * with a form for registering new ones. The constructor builds both service clients from the
 * account's access token, reads which of the two subscriptions the token payload lists, and clears
 * both parts. Each public operation checks the employee and shop, sets IsBusy around one network
 * call, copies an accepted result into properties and then raises a completion event so the view
 * can read them. Request-list results from fetching, registering and removing all pass through one
 * shared reader, which also resets the registration form to the earliest allowed date. A
 * successful registration sets a flag so that the next list fetch reuses the list it just returned
 * instead of calling the server.
 */
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest;
using System;
using System.Collections.Generic;
using System.Linq;
using LeaveRequestDetail = DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave.LeaveRequestDetail;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class LeaveViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Error code that ValidateLeaveRequestRegistrationSanity passes to RaiseCodedError when
        /// the start is after the end, or, for timed requests, not before it.
        /// </summary>
        private const int LeaveRequestRegistrationDateTimeFromLaterThanOrSameAsDateTimeUntil = 10005;

        #endregion Constants

        #region Fields

        private IndicativeLeaveBalance _indicativeLeaveBalance;
        private readonly LeaveBalanceService _leaveBalanceService;
        private readonly LeaveRequestService _leaveRequestService;
        private DateTime _startTime;
        private DateTime _endTime;
        /// <summary>
        /// Starts true so a new form is all-day, and ResetLeaveRequestRegistration sets it back to
        /// true.
        /// </summary>
        private bool _allDay = true;
        private string _leaveRequestDescription;

        #endregion Fields

        #region Constructors

        public LeaveViewModel()
        {
            _leaveBalanceService = new LeaveBalanceService(UserAccount.AccessToken);
            _leaveRequestService = new LeaveRequestService(UserAccount.AccessToken);

            var payload = UserAccount.Payload;
            HasLeaveBalanceSubscription = payload.Subscriptions.Contains("DalvoLio.WMS.Publication.LeaveBalance");
            HasLeaveRequestSubscription = payload.Subscriptions.Contains("DalvoLio.WMS.Publication.LeaveRequest");
            // Requests take precedence: with both subscriptions the view opens on leave requests,
            // and with neither it falls back to the balance.
            DefaultSelection = HasLeaveRequestSubscription ? LeaveDefaultSelection.LeaveRequest : LeaveDefaultSelection.LeaveBalance;

            // Both resets run so every property has a defined value before any fetch; for example,
            // CurrentLeaveBalanceTasks and LeaveRequestDetails are empty lists rather than null.
            ResetLeaveBalance();
            ResetLeaveRequest();
        }

        #endregion Constructors

        #region Properties

        public LeaveDefaultSelection DefaultSelection { get; set; }

        public bool HasLeaveBalanceSubscription { get; private set; }

        //---------------------------------
        // LeaveBalanceOverview
        //---------------------------------

        public TimeSpan CurrentLeaveBalance { get; private set; }

        /// <summary>
        /// Sums only the tasks counted in days, while CurrentLeaveBalance sums the rest, so
        /// day-based and hour-based durations are never added together.
        /// </summary>
        public TimeSpan CurrentLeaveBalanceInDays { get; private set; }
        public DateTime BasedOnDate { get; private set; }
        public TimeSpan TotalLeaveBalance { get; private set; }

        public TimeSpan RequestedLeave { get; private set; }

        public TimeSpan ToBuildUpLeave { get; private set; }

        public DateTime IndicativeTillDate { get; private set; }

        public bool HasEmployeeLeaveBalanceInformation { get; private set; }

        public IList<CurrentLeaveBalanceTask> CurrentLeaveBalanceTasks { get; private set; }

        public bool HasCurrentLeaveBalanceDetails { get => CurrentLeaveBalanceTasks != null && CurrentLeaveBalanceTasks.Any(); }
        public bool HasIndicativeLeaveBalance { get => _indicativeLeaveBalance != null; }

        public bool HasLeaveInDays { get; private set; }

        public event EventHandler GetLeaveBalanceCompleted;

        /// <summary>
        /// Callers cannot await this async void method and learn it finished only through
        /// GetLeaveBalanceCompleted. That event fires whenever ValidateResult accepts the result,
        /// even when Value is null and every property stays at its reset value. A failed employee
        /// or shop check returns before IsBusy is touched and raises nothing.
        /// </summary>
        public async void GetEmployeeLeaveBalance()
        {
            // The totals below are built with +=, so without this reset a second call would add
            // onto the previous call's figures.
            ResetLeaveBalance();

            if (!ValidateEmployee() || !ValidateShop())
                return;

            IsBusy = true;
            var result = await _leaveBalanceService.GetEmployeeLeaveBalance(PublicationUrl, ShopId.Value, EmployeeId.Value);

            if (ValidateResult(result))
            {
                if (result.Value != null)
                {
                    HasEmployeeLeaveBalanceInformation = true;

                    this.BasedOnDate = result.Value.BasedOn;
                    _indicativeLeaveBalance = result.Value.IndicativeLeaveBalance;

                    // True if any task is counted in days, or if an indicative balance exists and
                    // is itself counted in days.
                    HasLeaveInDays = result.Value.CurrentLeaveBalanceTasks.Any(task => task.IsDays) || (HasIndicativeLeaveBalance && result.Value.IndicativeLeaveBalance.IsDays);
                    CurrentLeaveBalanceTasks = Mapper.Map<IEnumerable<LeaveBalanceTask>, IList<CurrentLeaveBalanceTask>>(result.Value.CurrentLeaveBalanceTasks);
                    if (HasCurrentLeaveBalanceDetails)
                    {
                        foreach (var task in CurrentLeaveBalanceTasks)
                        {
                            task.Mutations = task.Mutations.OrderBy(m => m.MutationType).ToList();
                            // Example: a day task of 2 days and an hour task of 8 hours give
                            // CurrentLeaveBalanceInDays = 2 days and CurrentLeaveBalance = 8
                            // hours.
                            if (task.IsDays)
                                CurrentLeaveBalanceInDays += task.TotalDuration;
                            else
                                CurrentLeaveBalance += task.TotalDuration;
                        }
                    }
                    else
                    {
                        CurrentLeaveBalanceInDays = TimeSpan.Zero;
                        CurrentLeaveBalance = TimeSpan.Zero;
                    }

                    if (HasIndicativeLeaveBalance)
                    {
                        RequestedLeave = _indicativeLeaveBalance.Requested;
                        ToBuildUpLeave = _indicativeLeaveBalance.ToBuildUp;
                        // TotalLeaveBalance is zero after the reset, so += acts as an assignment
                        // here. A day-based indicative balance adds current days and requested
                        // leave; an hour-based one also adds leave still to build up. Example: 16h
                        // current + 24h to build up + 8h requested gives 48h.
                        TotalLeaveBalance += _indicativeLeaveBalance.IsDays ? CurrentLeaveBalanceInDays + RequestedLeave : CurrentLeaveBalance + ToBuildUpLeave + RequestedLeave;
                        IndicativeTillDate = _indicativeLeaveBalance.TillDate;
                    }
                }

                OnGetLeaveBalanceCompleted();
            }

            // Cleared on both paths, so the busy state ends even when ValidateResult rejects the
            // result.
            IsBusy = false;
        }

        protected virtual void OnGetLeaveBalanceCompleted()
        {
            GetLeaveBalanceCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void ResetLeaveBalance()
        {
            CurrentLeaveBalance = TimeSpan.Zero;
            RequestedLeave = TimeSpan.Zero;
            ToBuildUpLeave = TimeSpan.Zero;
            BasedOnDate = DateTime.MinValue;
            TotalLeaveBalance = TimeSpan.Zero;
            IndicativeTillDate = DateTime.MinValue;
            _indicativeLeaveBalance = null;

            HasEmployeeLeaveBalanceInformation = false;
            CurrentLeaveBalanceTasks = new List<CurrentLeaveBalanceTask>();
            CurrentLeaveBalanceInDays = TimeSpan.Zero;
        }

        //---------------------------------
        // LeaveRequest
        //---------------------------------

        public async void RemoveLeaveRequest(LeaveRequestDetail leaveRequest)
        {
            // Only mutatable requests are sent for deletion, and MutationId.Value is read below,
            // so such a request must carry an id.
            if (!ValidateEmployee() || !ValidateShop() || !leaveRequest.IsMutatable)
                return;

            IsBusy = true;
            var result = await _leaveRequestService.DeleteEmployeeLeaveRequest(PublicationUrl, ShopId.Value, EmployeeId.Value, leaveRequest.MutationId.Value);
            // The delete response is a full overview that replaces LeaveRequestDetails, so removal
            // reports through GetLeaveRequestCompleted rather than an event of its own.
            if (ValidateAndReadLeaveRequestOverviewResult(result))
                OnGetLeaveRequestCompleted();
            IsBusy = false;
        }

        /// <summary>
        /// Returns whether ValidateResult accepted the result; an accepted result with a null Value
        /// still returns true but leaves the list and the form untouched.
        /// </summary>
        private bool ValidateAndReadLeaveRequestOverviewResult(HttpValuedResult<EmployeeLeaveRequest> result)
        {
            if (ValidateResult(result))
            {
                if (result.Value != null)
                {
                    LeaveRequestDetails = Mapper.Map<IEnumerable<WebApi.Contract.LeaveRequest.LeaveRequestDetail>, List<LeaveRequestDetail>>(result.Value.LeaveRequestDetails);
                    // Sorted by DateFrom, earliest first.
                    LeaveRequestDetails = LeaveRequestDetails.OrderBy(l => l.DateFrom).ToList();
                    EarliestLeaveRequestDate = result.Value.EarliestLeaveRequestDate;

                    // Runs after every accepted overview that has data, so after a registration or
                    // removal the form is cleared and starts at the new earliest date.
                    ResetLeaveRequestRegistration();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Set by a successful registration and cleared by the next GetEmployeeLeaveRequests call,
        /// which skips its fetch.
        /// </summary>
        public bool RegistrationJustSucceeded { get; private set; }

        public IList<LeaveRequestDetail> LeaveRequestDetails { get; private set; }

        public bool HasLeaveRequestSubscription { get; private set; }
        public DateTime EarliestLeaveRequestDate { get; set; }

        public event EventHandler GetLeaveRequestCompleted;

        protected virtual void OnGetLeaveRequestCompleted()
        {
            GetLeaveRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        //---------------------------------
        // LeaveRequestRegistration
        //---------------------------------

        public int YetToAllowLeaveRequestDescriptionCharacters { get; private set; }
        /// <summary>
        /// Fixed limit that the remaining-character count is measured against.
        /// </summary>
        public int MaximumLeaveRequestDescriptionLength { get => 141; }

        public LeaveRequestDetail SelectedLeaveRequest { get; set; }
        /// <summary>
        /// StartTimeChanged is raised only when the value actually changes; setting the same time
        /// again is silent.
        /// </summary>
        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnStartTimeChanged();
                }
            }
        }

        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnEndTimeChanged();
                }
            }
        }

        public bool AllDay
        {
            get => _allDay;
            set
            {
                if (_allDay != value)
                {
                    _allDay = value;

                    // Switching to all-day truncates both times to midnight through the property
                    // setters, so StartTimeChanged and EndTimeChanged can fire before
                    // AllDayChanged. Switching it off leaves the times as they are.
                    if (_allDay)
                    {
                        StartTime = StartTime.Date;
                        EndTime = EndTime.Date;
                    }

                    OnAllDayChanged();
                }
            }
        }

        public string LeaveRequestDescription
        {
            get => _leaveRequestDescription;
            set
            {
                if (_leaveRequestDescription != value)
                {
                    _leaveRequestDescription = value;
                    CalculateYetToAllowLeaveRequestDescriptionCharacters();
                }
            }
        }

        public event EventHandler RegisterLeaveRequestCompleted;
        public event EventHandler StartTimeChanged;
        public event EventHandler EndTimeChanged;
        public event EventHandler AllDayChanged;
        public event EventHandler YetToAllowLeaveRequestDescriptionCharactersChanged;

        protected virtual void OnYetToAllowLeaveRequestDescriptionCharactersChanged()
        {
            YetToAllowLeaveRequestDescriptionCharactersChanged?.Invoke(this, EventArgs.Empty);
        }

        public async void GetEmployeeLeaveRequests()
        {
            // The register response already loaded the list, so this only clears the flag and
            // raises completion, with no reset and no network call.
            if (RegistrationJustSucceeded)
            {
                RegistrationJustSucceeded = false;
                OnGetLeaveRequestCompleted();
                return;
            }

            // The reset runs before validation, so a failed employee or shop check leaves an empty
            // list and raises no event.
            ResetLeaveRequest();

            if (!ValidateEmployee() || !ValidateShop())
                return;

            IsBusy = true;
            var result = await _leaveRequestService.GetEmployeeLeaveRequests(PublicationUrl, ShopId.Value, EmployeeId.Value);
            if (ValidateAndReadLeaveRequestOverviewResult(result))
                OnGetLeaveRequestCompleted();
            IsBusy = false;
        }

        public async void RegisterEmployeeLeaveRequest()
        {
            if (!ValidateEmployee() || !ValidateShop() || !ValidateLeaveRequestRegistrationSanity())
                return;

            // SpecifyKind keeps each clock value unchanged and only marks it as neither local nor
            // UTC.
            var registration = new LeaveRequestRegistration
            {
                DateFrom = DateTime.SpecifyKind(StartTime, DateTimeKind.Unspecified),
                DateUntil = DateTime.SpecifyKind(EndTime, DateTimeKind.Unspecified),
                DurationType = AllDay ? WebApi.Contract.LeaveRequest.DurationType.AllDay : WebApi.Contract.LeaveRequest.DurationType.ActiveTime,
                EmployeeRemarks = LeaveRequestDescription
            };

            IsBusy = true;
            var result = await _leaveRequestService.RegisterLeaveRequest(PublicationUrl, ShopId.Value, EmployeeId.Value, registration);
            if (ValidateAndReadLeaveRequestOverviewResult(result))
            {
                // Setting this flag makes the next list request reuse the overview that
                // ValidateAndReadLeaveRequestOverviewResult just stored.
                RegistrationJustSucceeded = true;
                OnRegisterLeaveRequestCompleted();
            }

            IsBusy = false;
        }

        protected virtual void OnRegisterLeaveRequestCompleted()
        {
            RegisterLeaveRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStartTimeChanged()
        {
            StartTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEndTimeChanged()
        {
            EndTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnAllDayChanged()
        {
            AllDayChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the backing fields directly, so StartTimeChanged, EndTimeChanged and
        /// AllDayChanged are not raised during a reset.
        /// </summary>
        private void ResetLeaveRequestRegistration()
        {
            _startTime = EarliestLeaveRequestDate;
            _endTime = EarliestLeaveRequestDate;
            // The count is recalculated and announced even when no remark was typed.
            _leaveRequestDescription = null;
            CalculateYetToAllowLeaveRequestDescriptionCharacters();
            _allDay = true;
        }

        private void ResetLeaveRequest()
        {
            LeaveRequestDetails = new List<LeaveRequestDetail>();
            EarliestLeaveRequestDate = DateTime.MinValue;
            SelectedLeaveRequest = null;
        }

        /// <summary>
        /// An all-day request may start and end on the same date, such as a single day off, because
        /// only start &gt; end fails. A timed request needs a strictly later end, so 09:00 to 09:00
        /// fails.
        /// </summary>
        private bool ValidateLeaveRequestRegistrationSanity()
        {
            if (AllDay)
            {
                if (StartTime > EndTime)
                {
                    RaiseCodedError(LeaveRequestRegistrationDateTimeFromLaterThanOrSameAsDateTimeUntil);
                    return false;
                }
            }
            else
            {
                if (StartTime >= EndTime)
                {
                    RaiseCodedError(LeaveRequestRegistrationDateTimeFromLaterThanOrSameAsDateTimeUntil);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Remaining = 141 minus the text length, so 41 characters leave 100. Nothing clamps the
        /// value, so a 150-character text gives -9. A null text counts as empty.
        /// </summary>
        private void CalculateYetToAllowLeaveRequestDescriptionCharacters()
        {
            if (_leaveRequestDescription == null)
                YetToAllowLeaveRequestDescriptionCharacters = MaximumLeaveRequestDescriptionLength;
            else
                YetToAllowLeaveRequestDescriptionCharacters = MaximumLeaveRequestDescriptionLength - _leaveRequestDescription.Length;

            OnYetToAllowLeaveRequestDescriptionCharactersChanged();
        }
        #endregion Methods
    }
}
