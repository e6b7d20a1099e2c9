/*
 * Implements IAccountStore on top of Xamarin.Auth's AccountStore, with saved accounts keyed by
 * service id.
 */
using System.Collections.Generic;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using Xamarin.Auth;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Authentication
{
    /// <summary>
    /// Keeps the accounts in Xamarin.Auth's store of the phone.
    /// </summary>
    public class AndroidAccountStore : IAccountStore
    {
        public void Save(Account account, string serviceId)
        {
            // Every method creates a store through AccountStore.Create rather than keeping one in
            // a field.
            AccountStore.Create().Save(account, serviceId);
        }

        public void Delete(Account account, string serviceId)
        {
            AccountStore.Create().Delete(account, serviceId);
        }

        public IEnumerable<Account> GetAccounts(string serviceId)
        {
            return AccountStore.Create().FindAccountsForService(serviceId);
        }
    }
}
