/*
 * Sets up the OAuth2 sign-in and turns its outcome into the app's user account. The constructor
 * builds an authenticator against the environment's identity endpoint, stores it in the shared
 * AuthenticationState and subscribes to its Completed and Error events. When sign-in completes,
 * the account is accepted only if its payload carries an employee id; otherwise a fresh
 * authenticator is built for another attempt.
 */
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using System;
using Xamarin.Forms;
using Xamarin.Auth;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using System.Security.Authentication;
using System.Diagnostics.CodeAnalysis;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class UserLogOnViewModel : BaseViewModel
    {
        readonly string _redirectPath;

        public bool IsLogOnValid { get; private set; }

        public event EventHandler LogOnCompleted;
        public event EventHandler AuthenticationBrowsingCompleted;

        public UserLogOnViewModel(string redirectPath)
        {
            _redirectPath = redirectPath;
            InitializeAuthenticator();
            SetFaqCategory("login");
        }

        protected virtual void OnLogOnCompleted()
        {
            LogOnCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnAuthenticationBrowsingCompleted()
        {
            AuthenticationBrowsingCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called again after each rejected or unauthenticated completion, replacing the shared
        /// authenticator; the handlers are attached to each new instance.
        /// </summary>
        private void InitializeAuthenticator()
        {
            EnvironmentSettings environmentSettings = DependencyService.Get<IEnvironmentSettingsProvider>().GetEnvironmentSettings();
            // The redirect path travels as the OAuth2 state string and is sent as an empty string
            // when null.
            AuthenticationState.Authenticator = new DalvoLioOAuth2Authenticator(Constants.OAuth2ClientId, "openid",
                new Uri(environmentSettings.PublicationIdentityEndpoint + "connect/v2/authorize"),
                new Uri("com.dalvoliowfm.rrjobapp:/oauth2redirect"))
            {
                State = new Xamarin.Auth.OAuth2.State
                {
                    RandomString = _redirectPath ?? "",
                },
                AllowCancel = true
            };

            AuthenticationState.Authenticator.Completed += AuthenticationCompleted;
            AuthenticationState.Authenticator.Error += AuthenticationError;
        }

        /// <summary>
        /// Only raises the browsing event; unlike a failed completion, this does not rebuild the
        /// authenticator.
        /// </summary>
        private void AuthenticationError(object sender, AuthenticatorErrorEventArgs e)
        {
            OnAuthenticationBrowsingCompleted();
        }

        private void AuthenticationCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Raised before the account is examined, so listeners hear that browsing ended for
            // every completion outcome.
            OnAuthenticationBrowsingCompleted();
            if (e.IsAuthenticated)
            {
                UserAccount.Account = e.Account;
                IsLogOnValid = UserAccount.Payload.EmployeeId.HasValue;

                if (IsLogOnValid)
                    UserAccount.Save();
                else
                    InitializeAuthenticator();

                // LogOnCompleted fires for any authenticated result, valid or not, so listeners
                // must check IsLogOnValid.
                OnLogOnCompleted();
            }
            else
            {
                InitializeAuthenticator();
            }
        }
    }
}
