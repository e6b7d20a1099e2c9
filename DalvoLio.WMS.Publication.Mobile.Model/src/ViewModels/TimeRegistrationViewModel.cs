/*
 * Drives clocking in, pausing and clocking out for the signed-in employee and keeps the latest
 * clock status the backend returned. Each action sets IsBusy and calls TimeRegistrationService
 * with PublicationUrl and EmployeeId. On a valid, error-free response it maps the remote status
 * into ClockTimeStatus with AutoMapper. The clock actions report success as a bool and leave
 * ClockTimeStatus unchanged on failure, while the status sync clears it.
 */
using DalvoLio.WMS.Publication.Mobile.Model.Entities.TimeRegistration;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using RemoteTimeRegistration = DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;
using AutoMapper;
using System.Diagnostics.CodeAnalysis;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class TimeRegistrationViewModel : BaseViewModel
    {
        readonly TimeRegistrationService _timeRegistrationService;

        /// <summary>
        /// Null until a sync or action succeeds, and set back to null by a failed
        /// SyncClockTimeStatusAsync.
        /// </summary>
        public EmployeeClockTimeStatus ClockTimeStatus { get; private set; }

        public event EventHandler SyncInitialClockTimeStatusCompleted;

        public TimeRegistrationViewModel()
        {
            _timeRegistrationService = new TimeRegistrationService(UserAccount.AccessToken);
            SetFaqCategory("timeregistration");
        }

        /// <summary>
        /// Requires EmployeeId to have a value, because reading Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        public async Task<bool> ClockInAsync()
        {
            IsBusy = true;

            HttpValuedResult<RemoteTimeRegistration.EmployeeClockTimeStatus> clockTimeResponse = await _timeRegistrationService.ClockInAsync(PublicationUrl, EmployeeId.Value);

            // Both checks must pass, ValidateResult on the response and a false HasError; if
            // either fails the method returns false and the previous status is kept.
            if (ValidateResult(clockTimeResponse) && !clockTimeResponse.HasError)
            {
                ClockTimeStatus = Mapper.Map<RemoteTimeRegistration.EmployeeClockTimeStatus, EmployeeClockTimeStatus>(clockTimeResponse.Value);
                IsBusy = false;
                return true;
            }
            IsBusy = false;
            return false;
        }

        public async Task<bool> ClockPauseAsync()
        {
            IsBusy = true;

            HttpValuedResult<RemoteTimeRegistration.EmployeeClockTimeStatus> clockTimeResponse = await _timeRegistrationService.ClockPauseAsync(PublicationUrl, EmployeeId.Value);

            if (ValidateResult(clockTimeResponse) && !clockTimeResponse.HasError)
            {
                ClockTimeStatus = Mapper.Map<RemoteTimeRegistration.EmployeeClockTimeStatus, EmployeeClockTimeStatus>(clockTimeResponse.Value);
                IsBusy = false;
                return true;
            }
            IsBusy = false;
            return false;
        }

        public async Task<bool> ClockOutAsync()
        {
            IsBusy = true;

            HttpValuedResult<RemoteTimeRegistration.EmployeeClockTimeStatus> clockTimeResponse = await _timeRegistrationService.ClockOutAsync(PublicationUrl, EmployeeId.Value);

            if (ValidateResult(clockTimeResponse) && !clockTimeResponse.HasError)
            {
                ClockTimeStatus = Mapper.Map<RemoteTimeRegistration.EmployeeClockTimeStatus, EmployeeClockTimeStatus>(clockTimeResponse.Value);
                IsBusy = false;
                return true;
            }
            IsBusy = false;
            return false;
        }

        /// <summary>
        /// Unlike the clock actions, a failure here clears ClockTimeStatus so callers do not go on
        /// showing an outdated status.
        /// </summary>
        public async Task SyncClockTimeStatusAsync()
        {
            IsBusy = true;

            HttpValuedResult<RemoteTimeRegistration.EmployeeClockTimeStatus> clockTimeResponse = await _timeRegistrationService.GetStatusAsync(PublicationUrl, EmployeeId.Value);

            if(ValidateResult(clockTimeResponse) && !clockTimeResponse.HasError)
            {
                ClockTimeStatus = Mapper.Map<RemoteTimeRegistration.EmployeeClockTimeStatus, EmployeeClockTimeStatus>(clockTimeResponse.Value);
                IsBusy = false;
                return;
            }

            ClockTimeStatus = null;
            IsBusy = false;
        }

        /// <summary>
        /// This async void wrapper serves callers that cannot await.
        /// SyncInitialClockTimeStatusCompleted is raised after the sync has finished, whether it
        /// succeeded or not, so handlers read ClockTimeStatus for the result.
        /// </summary>
        public async void SyncInitialClockTimeStatus()
        {
            IsBusy = true;
            await SyncClockTimeStatusAsync();
            OnSyncInitialClockTimeStatusCompleted();
            IsBusy = false;
        }

        protected virtual void OnSyncInitialClockTimeStatusCompleted()
        {
            SyncInitialClockTimeStatusCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
