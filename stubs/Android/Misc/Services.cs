// Stands in for Google Play services (Android.Gms: ProviderInstaller, GoogleApiAvailability) and Firebase
// messaging (FirebaseMessagingService, RemoteMessage). The phone's security provider is always current;
// the device hands the service its token and the pushed messages.
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Security
{
	public static class ProviderInstaller
	{
		public interface IProviderInstallListener
		{
			void OnProviderInstalled();
			void OnProviderInstallFailed(int errorCode, Intent recoveryIntent);
		}

		public static void InstallIfNeededAsync(Context context, IProviderInstallListener listener) =>
			Android.Phone.UiThread.Instance.Post(_ => listener.OnProviderInstalled(), null);
	}
}

namespace Android.Gms.Common
{
	public class GoogleApiAvailability : Java.Lang.Object
	{
		public const int Success = 0;

		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public bool IsUserResolvableError(int errorCode) => errorCode != Success;
		public string GetErrorString(int errorCode) => "error " + errorCode;
	}
}

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Android.App.Service
	{
		public virtual void OnNewToken(string token) { }
		public virtual void OnMessageReceived(RemoteMessage message) { }
	}

	public class RemoteMessage : Java.Lang.Object
	{
		public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }

		public IDictionary<string, string> Data { get; private set; }
	}
}
