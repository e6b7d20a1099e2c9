using System;
using System.Linq;
using Xamarin.Auth;
using Xamarin.Forms;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication
{
    /// <summary>
    /// The signed-in account, kept in the platform's account store; its access token carries the
    /// employee, shop and publication address.
    /// </summary>
    public class UserAccount
    {
        private const string ServiceId = "DalvoLio.WMS.Publication.Mobile";
        private const string AccessTokenKey = "access_token";

        private readonly IAccountStore _accountStore;

        public UserAccount()
        {
            _accountStore = DependencyService.Get<IAccountStore>();
            Account = _accountStore.GetAccounts(ServiceId).FirstOrDefault();
        }

        public Account Account { get; set; }

        public string AccessToken
        {
            get
            {
                string accessToken = null;
                Account?.Properties.TryGetValue(AccessTokenKey, out accessToken);
                return accessToken;
            }
        }

        public AccessTokenPayload Payload
        {
            get { return new AccessTokenPayload(AccessToken); }
        }

        /// <summary>
        /// True while there is an access token that has not expired at the given local time.
        /// </summary>
        public bool IsLoggedIn(DateTime now)
        {
            var expiry = Payload.Expiry;
            return expiry.HasValue && expiry.Value > now;
        }

        public void Save()
        {
            _accountStore.Save(Account, ServiceId);
        }

        /// <summary>
        /// Removes the account from the store; false when no one was signed in.
        /// </summary>
        public bool LogOff()
        {
            if (Account == null)
                return false;

            _accountStore.Delete(Account, ServiceId);
            Account = null;
            return true;
        }

        public void ReplaceAccessToken(string accessToken)
        {
            Account.Properties[AccessTokenKey] = accessToken;
            Save();
        }
    }
}
