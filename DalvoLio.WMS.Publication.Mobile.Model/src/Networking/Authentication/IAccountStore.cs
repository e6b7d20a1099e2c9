/*
 * Saves, deletes and lists Xamarin.Auth accounts, each grouped under a service id string.
 */
using Xamarin.Auth;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication
{
    public interface IAccountStore{
        void Save(Account account, string serviceId);
        void Delete(Account account, string serviceId);
        System.Collections.Generic.IEnumerable<Account> GetAccounts(string serviceId);
    }
}
