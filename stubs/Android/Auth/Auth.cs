// Stands in for Xamarin.Auth: Account, AccountStore, and the OAuth2 implicit flow of
// OAuth2Authenticator (GetUI opens the authorize URL in the phone's browser; the redirect reaches
// the app, which hands it to OnPageLoading; access_token and the rest come from its fragment).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Xamarin.Auth
{
	public class Account
	{
		public Account(string username, IDictionary<string, string> properties)
		{
			Username = username;
			Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
		}

		public string Username { get; set; }

		public Dictionary<string, string> Properties { get; private set; }
	}

	public abstract class AccountStore
	{
		/// <summary>Accounts per service id; kept for the life of the phone.</summary>
		internal static readonly Dictionary<string, List<Account>> Stored = new Dictionary<string, List<Account>>();

		public static AccountStore Create() => new KeyStoreAccountStore();

		public abstract void Save(Account account, string serviceId);

		public abstract void Delete(Account account, string serviceId);

		public abstract List<Account> FindAccountsForService(string serviceId);

		class KeyStoreAccountStore : AccountStore
		{
			public override void Save(Account account, string serviceId)
			{
				Delete(account, serviceId);
				if (!Stored.TryGetValue(serviceId, out var accounts))
					Stored[serviceId] = accounts = new List<Account>();
				accounts.Add(new Account(account.Username, account.Properties));
			}

			public override void Delete(Account account, string serviceId)
			{
				if (Stored.TryGetValue(serviceId, out var accounts))
					accounts.RemoveAll(a => a.Username == account.Username);
			}

			public override List<Account> FindAccountsForService(string serviceId) =>
				Stored.TryGetValue(serviceId, out var accounts)
					? accounts.Select(a => new Account(a.Username, a.Properties)).ToList()
					: new List<Account>();
		}
	}

	public class AuthenticatorCompletedEventArgs : EventArgs
	{
		public AuthenticatorCompletedEventArgs(Account account) { Account = account; }

		public bool IsAuthenticated => Account != null;

		public Account Account { get; private set; }
	}

	public class AuthenticatorErrorEventArgs : EventArgs
	{
		public AuthenticatorErrorEventArgs(string message) { Message = message; }

		public string Message { get; private set; }
	}

	public abstract class Authenticator
	{
		public bool AllowCancel { get; set; }

		public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

		public event EventHandler<AuthenticatorErrorEventArgs> Error;

		/// <summary>The intent that shows the sign-in page: the browser on the initial URL.</summary>
		public Intent GetUI(Context context) => new Intent(Intent.ActionView, Android.Net.Uri.Parse(GetInitialUrl().AbsoluteUri));

		protected abstract Uri GetInitialUrl();

		public virtual void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));

		public virtual void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
	}

	public abstract class WebRedirectAuthenticator : Authenticator
	{
		/// <summary>Called with each page the browser loads; the redirect URL completes the flow.</summary>
		public virtual void OnPageLoading(Uri url)
		{
			// Every loaded URL is taken as the redirect here, without the host and path check
			// against RedirectUrl that Xamarin.Auth makes first.
			OnRedirectPageLoaded(url, Decode(url.Query), Decode(url.Fragment));
		}

		protected virtual void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment) { }

		static IDictionary<string, string> Decode(string part) =>
			part.TrimStart('?', '#').Split('&', StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Split('=', 2))
				.GroupBy(p => Uri.UnescapeDataString(p[0]))
				.ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First().Length > 1 ? g.First()[1].Replace('+', ' ') : ""));
	}

	public class OAuth2Authenticator : WebRedirectAuthenticator
	{
		public delegate System.Threading.Tasks.Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

		/// <summary>
		/// The getUsernameAsync and isUsingNativeUI arguments are ignored here, so the account's
		/// username stays empty, whereas Xamarin.Auth calls getUsernameAsync with the token's
		/// properties to fill it in.
		/// </summary>
		public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl,
			GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
		{
			ClientId = clientId;
			Scope = scope;
			AuthorizeUrl = authorizeUrl;
			RedirectUrl = redirectUrl;
		}

		public string ClientId { get; private set; }

		public string Scope { get; private set; }

		public Uri AuthorizeUrl { get; private set; }

		public Uri RedirectUrl { get; private set; }

		public OAuth2.State State { get; set; }

		protected override Uri GetInitialUrl()
		{
			var separator = AuthorizeUrl.Query.Length > 0 ? "&" : "?";
			return new Uri(AuthorizeUrl.AbsoluteUri + separator +
				"client_id=" + Uri.EscapeDataString(ClientId) +
				"&redirect_uri=" + Uri.EscapeDataString(RedirectUrl.OriginalString) +
				"&response_type=token" +
				"&scope=" + Uri.EscapeDataString(Scope ?? "") +
				"&state=" + Uri.EscapeDataString(State?.RandomString ?? ""));
		}

		protected override void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
		{
			var all = new Dictionary<string, string>(query);
			foreach (var pair in fragment) all[pair.Key] = pair.Value;

			if (all.TryGetValue("error", out var error))
				OnError(all.TryGetValue("error_description", out var description) ? description : error);
			else if (all.ContainsKey("access_token"))
				OnSucceeded(new Account("", all));
			else
				OnError("The redirect holds no access_token.");
		}
	}
}

namespace Xamarin.Auth.OAuth2
{
	public class State
	{
		public string RandomString { get; set; }
	}
}
