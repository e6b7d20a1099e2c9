/*
 * Drives push notification registration for a device while platform subclasses talk to the
 * notification service. The device token and the last registration date live in the shared
 * settings store. A default DateTime in the date slot means "not registered".
 * RegisterForNotification registers only when there is no token or date yet, or when the last
 * registration is at least 7 days old. UnregisterAll runs only when both are present, and it
 * clears the date afterwards. Both run the platform call on a background task, so callers return
 * before the call completes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification
{
    public abstract class PushNotificationManager
    {
        private const string LastRegistrationDateKey = "LastRegistrationDate";
        private const string DeviceTokenKey = "DeviceToken";
        private const string TemplateName = "DalvoLioNotificationTemplate";
        /// <summary>
        /// A registration is renewed once it is this many days old; for example, 7.5 days since the
        /// last one requires re-registering.
        /// </summary>
        private const int DaysBetweenRegistering = 7;

        protected abstract bool Register(string deviceToken, string tag, string templateName, string templateToRegister, DateTime? templateExpiration);
        protected abstract bool UnregisterAll(string deviceToken);

        public abstract void PrepareDeviceForNotification();

        public abstract string MessageKey { get; }
        protected abstract string PlatformSpecificNotificationTemplate { get; }

        /// <summary>
        /// True when the token is blank, no date is stored, or the elapsed time is at least 7 days;
        /// for example, a registration 3 days ago returns false.
        /// </summary>
        protected bool IsRegistrationRequired()
        {
            if (string.IsNullOrWhiteSpace(this.RetrieveDeviceToken()))
            {
                return true;
            }
            DateTime lastRegistrationDate;
            if (!this.TryGetRegistrationDate(out lastRegistrationDate))
            {
                return true;
            }
            return (DateTime.Now - lastRegistrationDate).TotalDays >= DaysBetweenRegistering;
        }

        /// <summary>
        /// Does nothing without a token or a stored registration date. Otherwise it unregisters on
        /// a background task and then clears the date, so the next RegisterForNotification will
        /// register again.
        /// </summary>
        public void UnregisterAll()
        {
            var deviceToken = this.RetrieveDeviceToken();
            if (string.IsNullOrWhiteSpace(deviceToken))
            {
                return;
            }
            DateTime lastRegistrationDate;
            if (this.TryGetRegistrationDate(out lastRegistrationDate))
            {
                Task.Factory.StartNew(() =>
                {
                    this.UnregisterAll(deviceToken);
                    this.ResetLastRegistrationDate();
                });
            }
        }

        /// <summary>
        /// Writing a different token clears the registration date, so the new token is registered
        /// on the next RegisterForNotification; saving the same token changes nothing.
        /// </summary>
        public virtual void SaveDeviceToken(string deviceToken)
        {
            if (this.RetrieveDeviceToken() != deviceToken)
            {
                AppSettings.SettingsManager.AddOrUpdateValue(DeviceTokenKey, deviceToken);
                this.ResetLastRegistrationDate();
            }
        }

        /// <summary>
        /// Delegates to UnregisterAll, so the same token and date preconditions apply.
        /// </summary>
        public void RemoveDeviceToken()
        {
            this.UnregisterAll();
        }

        /// <summary>
        /// Writing default(DateTime) is how the class marks "never registered";
        /// TryGetRegistrationDate reads that value as absent.
        /// </summary>
        private void ResetLastRegistrationDate()
        {
            this.SetLastRegistrationDate(default(DateTime));
        }

        public void RegisterForNotification()
        {
            if (this.IsRegistrationRequired())
            {
                var userAccount = new UserAccount();
                var payload = userAccount.Payload;
                // Registration needs both parts of the tag; without a client code or employee id
                // nothing is registered and the date stays unset.
                if (payload.ClientCode != null && payload.EmployeeId.HasValue)
                {
                    // The tag ends in clientCode_employeeId, so for client code "ABC" and employee
                    // id 42 it ends in "ABC_42".
                    var tagToRegister = string.Format(CultureInfo.InvariantCulture, "urn:www-dalvoliowfm-com:user-id:{0}_{1}", payload.ClientCode, payload.EmployeeId);

                    // The token is read again inside the task. The date is written only when
                    // Register returns true, so a failed attempt is retried on the next call.
                    Task.Factory.StartNew(() =>
                    {
                        if (this.Register(this.RetrieveDeviceToken(), tagToRegister, TemplateName, this.GenerateNotificationTemplate(), payload.Expiry))
                        {
                            this.SetLastRegistrationDate(DateTime.Now);
                        }
                    });
                }
            }
        }

        private string GenerateNotificationTemplate()
        {
            var platformSpecificTemplate = this.PlatformSpecificNotificationTemplate;
            // Picks the payload field matching the device language: "nl" gives MessageDutch, "de"
            // gives MessageGerman, and any other language, for example "fr", falls back to
            // MessageEnglish.
            var messageLanguageField = CultureInfo.CurrentCulture.TwoLetterISOLanguageName switch
            {
                "nl" => "MessageDutch",
                "de" => "MessageGerman",
                _ => "MessageEnglish"
            };
            // Arguments fill {0} to {3} in the platform template in this order: message key,
            // language field, week number field, year field.
            return string.Format(CultureInfo.InvariantCulture, platformSpecificTemplate, this.MessageKey, messageLanguageField, "ScheduledWeekNumber", "ScheduledYear");
        }

        protected string RetrieveDeviceToken()
        {
            return AppSettings.SettingsManager.GetValueOrDefault(DeviceTokenKey, default(string));
        }

        /// <summary>
        /// A stored default(DateTime) and an absent key are treated alike and return false.
        /// </summary>
        private bool TryGetRegistrationDate(out DateTime lastRegistrationDate)
        {
            lastRegistrationDate = AppSettings.SettingsManager.GetValueOrDefault(LastRegistrationDateKey, default(DateTime));
            if (lastRegistrationDate == default(DateTime))
            {
                return false;
            }
            return true;
        }

        private void SetLastRegistrationDate(DateTime lastRegistrationDate)
        {
            AppSettings.SettingsManager.AddOrUpdateValue(LastRegistrationDateKey, lastRegistrationDate);
        }
    }
}
