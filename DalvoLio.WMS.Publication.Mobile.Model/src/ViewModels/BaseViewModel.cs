/*
 * Base class for view models that reads the stored user account once, when the object is
 * constructed. If the login is valid at that moment, it copies the employee, shop and publication
 * address from the token payload. It also picks a FAQ address from the UI language. It keeps a
 * busy flag that raises a change event, plus two error events, coded and messaged, and raising
 * either one clears the busy flag first. Derived classes pass HTTP results through ValidateResult,
 * which sends failures to one of the two error events.
 */
using System;
using System.Globalization;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Events;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class BaseViewModel
    {
        private bool _isBusy;

        /// <summary>
        /// The login is checked against DateTime.Now only here. If it is not valid, EmployeeId and
        /// ShopId stay null, so later ValidateEmployee and ValidateShop calls fail with their coded
        /// errors.
        /// </summary>
        protected BaseViewModel()
        {
            UserAccount = new UserAccount();
            if (UserAccount.IsLoggedIn(DateTime.Now))
            {
                EmployeeId = UserAccount.Payload.EmployeeId;
                ShopId = UserAccount.Payload.ShopId;
                PublicationUrl = UserAccount.Payload.PublicationUrl;
            }

            DetermineFaqUrl();
        }

        public string FaqUrl { get; private set; }

        protected long? EmployeeId { get; private set; }
        protected long? ShopId { get; private set; }
        /// <summary>
        /// Unlike the other payload values, this has a protected setter, so derived classes can
        /// refresh it after a token change.
        /// </summary>
        protected string PublicationUrl { get; set; }
        protected UserAccount UserAccount { get; private set; }

        protected virtual void OnIsBusyChanged()
        {
            IsBusyChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCodedErrorOccurred(CodedErrorEventArgs eventArgs)
        {
            // IsBusy is cleared before the event is invoked, so handlers see an idle view model,
            // and IsBusyChanged fires first if it was set.
            IsBusy = false;
            CodedErrorOccurred?.Invoke(this, eventArgs);
        }

        protected virtual void OnMessagedErrorOccurred(MessagedErrorEventArgs eventArgs)
        {
            IsBusy = false;
            MessagedErrorOccurred?.Invoke(this, eventArgs);
        }

        public event EventHandler IsBusyChanged;
        public event EventHandler<CodedErrorEventArgs> CodedErrorOccurred;
        public event EventHandler<MessagedErrorEventArgs> MessagedErrorOccurred;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // The event fires only on a real change, so setting true twice in a row raises
                // IsBusyChanged once.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnIsBusyChanged();
                }
            }
        }

        protected bool ValidateResult(HttpResult result)
        {
            return ValidateResult(result, true);
        }

        /// <summary>
        /// Passing false makes this a pure check, and the caller then handles the failure itself. A
        /// null result throws instead of counting as a failure.
        /// </summary>
        protected bool ValidateResult(HttpResult result, bool raiseErrorEvent)
        {
            if (result == null)
                throw new ArgumentNullException(nameof(result));

            if (result.HasError)
            {
                if (raiseErrorEvent)
                    DetermineAndRaiseError(result);

                return false;
            }

            return true;
        }

        protected void DetermineAndRaiseError(HttpResult result)
        {
            if (!result.HasError)
                return;

            // An error code takes precedence over the message: a result carrying both raises only
            // the coded event.
            if (result.ErrorCode.HasValue)
            {
                RaiseCodedError(result.ErrorCode.Value);
                return;
            }

            OnMessagedErrorOccurred(new MessagedErrorEventArgs(result.FunctionalMessage));
        }

        protected bool ValidateEmployee()
        {
            if (!EmployeeId.HasValue)
            {
                OnCodedErrorOccurred(new CodedErrorEventArgs(ErrorConstants.UserUnknown));
                return false;
            }

            return true;
        }

        protected bool ValidateShop()
        {
            if (!ShopId.HasValue)
            {
                OnCodedErrorOccurred(new CodedErrorEventArgs(ErrorConstants.ShopUnknown));
                return false;
            }

            return true;
        }

        protected void RaiseCodedError(int errorCode)
        {
            var eventArgs = new CodedErrorEventArgs(errorCode);
            OnCodedErrorOccurred(eventArgs);
        }

        /// <summary>
        /// This appends "?cat=" and the category to whatever FaqUrl currently holds, which the
        /// constructor set to the base address.
        /// </summary>
        protected void SetFaqCategory(string category)
        {
            FaqUrl = FaqUrl + "?cat=" + category;
        }

        private void DetermineFaqUrl()
        {
            // The switch matches on the uppercased two-letter language name, so a de-CH culture
            // gives "de", then "DE", and selects the German address. Any language not listed falls
            // to the default.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant())
            {
                case "NL":
                case "BE":
                    FaqUrl = "https://www.support-portal.example/support";
                    return;
                case "DE":
                case "AT":
                    FaqUrl = "https://www.support-portal.example/de/support";
                    return;
                default:
                    FaqUrl = "https://www.support-portal.example/en/support";
                    return;
            }
        }
    }
}
