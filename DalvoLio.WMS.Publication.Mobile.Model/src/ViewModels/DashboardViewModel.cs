/*
 * Dashboard view model that renews the signed-in user's access token and works out which features
 * the user may see. RenewAccessToken renews the token and hands it to the account and all three
 * services. It then requests a publication authorization token and asks whether the Freizeit
 * feature applies. Next it builds ApplicableFeatures and EnabledFeatures from the token payload.
 * It ends by signalling an invalid user, completing with push registration, or raising an error. A
 * one-time NotificationModule app setting is read and then removed during renewal. Logging off,
 * either on request or on renewal error code 99998, ends in LogOffCompleted.
 */
using System;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Events;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Device;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class DashboardViewModel : BaseViewModel
    {
        private readonly AccessTokenRenewService _accessTokenRenewService;
        private readonly PublicationAuthorizationService _publicationAuthorizationService;
        private readonly FeatureEnvironmentRegionService _publicationFeatureEnvironmentRegionService;
        /// <summary>
        /// Both helpers are resolved through Xamarin.Forms DependencyService when the view model is
        /// constructed.
        /// </summary>
        private readonly PushNotificationManager _pushNotificationManager = DependencyService.Get<PushNotificationManager>();
        private readonly DeviceInfoService _deviceInfoService = DependencyService.Get<DeviceInfoService>();

        public DashboardViewModel() : base()
        {
            // Both flag sets start empty and are only filled by RenewAccessToken.
            ApplicableFeatures = Features.None;
            EnabledFeatures = Features.None;

            // All three services start with the token read here and are given each renewed token.
            string accessToken = UserAccount.AccessToken;
            _accessTokenRenewService = new AccessTokenRenewService(accessToken);
            _publicationAuthorizationService = new PublicationAuthorizationService(accessToken);
            _publicationFeatureEnvironmentRegionService = new FeatureEnvironmentRegionService(accessToken);
            FeedbackEmailAddress = "feedback@support-portal.example";
        }

        public NotificationModule NotificationModule { get; private set; }
        public string FeedbackEmailAddress { get; private set; }
        public Features EnabledFeatures { get; private set; }
        public Features ApplicableFeatures { get; private set; }

        protected virtual void OnUserNoLongerValid()
        {
            UserNoLongerValid?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnLogOffCompleted()
        {
            LogOffCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnRenewAccessTokenCompleted()
        {
            RenewAccessTokenCompleted?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler UserNoLongerValid;
        public event EventHandler LogOffCompleted;
        public event EventHandler RenewAccessTokenCompleted;

        /// <summary>
        /// LogOffCompleted is raised only when UserAccount.LogOff reports success; otherwise
        /// nothing is signalled.
        /// </summary>
        public void LogOff()
        {
            bool result = UserAccount.LogOff();
            if (result)
                OnLogOffCompleted();
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it and follow progress only
        /// through IsBusy and the events.
        /// </summary>
        public async void RenewAccessToken()
        {
            // If the account is not logged in, the method returns without touching IsBusy or
            // raising any event.
            if (!UserAccount.IsLoggedIn(DateTime.Now))
                return;

            IsBusy = true;

            // These are reset before the first await because EnabledFeatures is built with |= and
            // would otherwise keep flags from an earlier run.
            NotificationModule = NotificationModule.None;
            EnabledFeatures = Features.None;

            HttpValuedResult<string> accessTokenResult = await _accessTokenRenewService.Renew();
            // Passing false suppresses the automatic error event, because the else branch decides
            // between logging off and raising an error.
            if (ValidateResult(accessTokenResult, false))
            {
                UserAccount.ReplaceAccessToken(accessTokenResult.Value);
                _accessTokenRenewService.SetAccessToken(accessTokenResult.Value);
                _publicationAuthorizationService.SetAccessToken(accessTokenResult.Value);
                _publicationFeatureEnvironmentRegionService.SetAccessToken(accessTokenResult.Value);
                // The publication address is re-read from the renewed token's payload, because the
                // authorization call below needs it.
                PublicationUrl = UserAccount.Payload.PublicationUrl;

                HttpValuedResult<string> publicationAuthorizationResult = await _publicationAuthorizationService.GetAuthorization(PublicationUrl);
                // A failed authorization is ignored and the flow continues with the renewed token.
                // On success, its token replaces that one in the account, the renew service and
                // the feature service.
                if (ValidateResult(publicationAuthorizationResult, false))
                {
                    UserAccount.ReplaceAccessToken(publicationAuthorizationResult.Value);
                    _accessTokenRenewService.SetAccessToken(publicationAuthorizationResult.Value);
                    _publicationFeatureEnvironmentRegionService.SetAccessToken(publicationAuthorizationResult.Value);
                }

                // The payload is read after the possible replacement, so it reflects the
                // authorization token when that call succeeded.
                AccessTokenPayload accessTokenPayload = UserAccount.Payload;
                HttpValuedResult<bool> freizeitApplicableResult = await _publicationFeatureEnvironmentRegionService.IsFeatureApplicable(PublicationUrl, "Freizeit");

                DetermineApplicableFeatures(freizeitApplicableResult.Value);
                DetermineEnabledFeatures(accessTokenPayload);

                // At least one feature beyond General is required. For example, a payload whose
                // only subscription is the General one gives EnabledFeatures == General, and the
                // user is reported as no longer valid.
                if (EnabledFeatures == Features.None || EnabledFeatures == Features.General)
                {
                    IsBusy = false;
                    OnUserNoLongerValid();
                    return;
                }

                // This must run after DetermineEnabledFeatures, because it checks the enabled
                // flags.
                DetermineNotificationModule();

                // With an employee id, push notifications are registered and completion is
                // signalled. Without one, all registrations are removed and UserUnknown is raised,
                // which also clears IsBusy.
                if (accessTokenPayload.EmployeeId.HasValue)
                {
                    _pushNotificationManager.RegisterForNotification();
                    OnRenewAccessTokenCompleted();
                }
                else
                {
                    _pushNotificationManager.UnregisterAll();
                    OnCodedErrorOccurred(new CodedErrorEventArgs(ErrorConstants.UserUnknown));
                }
            }
            else
            {
                // Renewal error code 99998 logs the user off and raises LogOffCompleted instead of
                // an error event. Any other renewal error goes through DetermineAndRaiseError.
                if (accessTokenResult.ErrorCode == 99998)
                {
                    UserAccount.LogOff();
                    OnLogOffCompleted();
                }
                else
                    DetermineAndRaiseError(accessTokenResult);
            }

            // Every path ends here except the UserNoLongerValid return, which clears IsBusy
            // itself.
            IsBusy = false;
        }

        public DeviceInfo RetrieveDeviceInfo()
        {
            return _deviceInfoService.RetrieveDeviceInfo();
        }

        private void DetermineNotificationModule()
        {
            try
            {
                // The stored value is parsed case-insensitively, and "None" is used when the
                // setting is absent. A module is applied only when its matching feature is
                // enabled; otherwise NotificationModule stays None from the reset above.
                if (Enum.TryParse(AppSettings.SettingsManager.GetValueOrDefault("NotificationModule", "None"),
                    true,
                    out NotificationModule notificationModule))
                {
                    if (notificationModule == NotificationModule.ScheduleOverview && EnabledFeatures.HasFlag(Features.Schedule))
                    {
                        NotificationModule = NotificationModule.ScheduleOverview;
                    }
                    else if (notificationModule == NotificationModule.WorkedHoursOverview && EnabledFeatures.HasFlag(Features.WorkedHours))
                    {
                        NotificationModule = NotificationModule.WorkedHoursOverview;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported to App Center and not rethrown, so a bad setting never
                // stops the renewal.
                Crashes.TrackError(ex);
            }
            finally
            {
                // Removing the setting in finally makes it a one-time value, consumed even when
                // parsing throws.
                AppSettings.SettingsManager.Remove("NotificationModule");
            }
        }

        /// <summary>
        /// Eight features are always added. Freizeit is added only when the service reported it
        /// applicable. The flags are OR-ed onto the existing value.
        /// </summary>
        private void DetermineApplicableFeatures(bool freizeitApplicable)
        {
            ApplicableFeatures |= Features.General;
            ApplicableFeatures |= Features.Schedule;
            ApplicableFeatures |= Features.Leave;
            ApplicableFeatures |= Features.SchoolSchedule;
            ApplicableFeatures |= Features.Replacement;
            ApplicableFeatures |= Features.Availability;
            ApplicableFeatures |= Features.WorkedHours;
            ApplicableFeatures |= Features.TimeRegistration;

            if (freizeitApplicable)
            {
                ApplicableFeatures |= Features.Freizeit;
            }
        }

        private void DetermineEnabledFeatures(AccessTokenPayload accessTokenPayload)
        {
            bool hasGeneralSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.General");
            bool hasScheduleSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.ScheduleOverviewAdapter");
            bool hasLeaveBalanceSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.LeaveBalance");
            bool hasLeaveRequestSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.LeaveRequest");
            bool hasSchoolScheduleSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.SchoolSchedule");
            bool hasReplacementSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.Replacement");
            bool hasAvailabilitySubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.Availability");
            bool hasFreizeitSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.Freizeit");
            bool hasWorkedHoursSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.WorkedHours");
            bool hasTimeRegistrationSubscription = accessTokenPayload.Subscriptions.Contains("DalvoLio.WMS.Publication.TimeRegistration");

            if (hasGeneralSubscription)
            {
                EnabledFeatures |= Features.General;
            }

            if (hasScheduleSubscription)
            {
                EnabledFeatures |= Features.Schedule;
            }

            // Either leave subscription enables Leave. For example, a payload listing the
            // LeaveRequest and ScheduleOverviewAdapter subscriptions yields Schedule | Leave.
            if (hasLeaveBalanceSubscription || hasLeaveRequestSubscription)
            {
                EnabledFeatures |= Features.Leave;
            }

            if (hasSchoolScheduleSubscription)
            {
                EnabledFeatures |= Features.SchoolSchedule;
            }

            if (hasReplacementSubscription)
            {
                EnabledFeatures |= Features.Replacement;
            }

            if (hasAvailabilitySubscription)
            {
                EnabledFeatures |= Features.Availability;
            }

            if (hasFreizeitSubscription)
            {
                EnabledFeatures |= Features.Freizeit;
            }

            if (hasWorkedHoursSubscription)
            {
                EnabledFeatures |= Features.WorkedHours;
            }

            if (hasTimeRegistrationSubscription)
            {
                EnabledFeatures |= Features.TimeRegistration;
            }
        }
    }
}
