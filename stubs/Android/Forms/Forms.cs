// Stands in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init sets Device.PlatformServices
// so that DependencyService finds the [assembly: Dependency] implementations of the loaded assemblies.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		static bool _initialized;

		public static void Init(Context activity, Bundle bundle)
		{
			if (_initialized) return;
			Device.PlatformServices = new AndroidPlatformServices();
			_initialized = true;
		}

		class AndroidPlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => SynchronizationContext.Current != Android.Phone.UiThread.Instance;

			public string RuntimePlatform => Device.Android;

			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

			public void BeginInvokeOnMainThread(Action action) => Android.Phone.UiThread.Instance.Post(_ => action(), null);

			/// <summary>
			/// These throw here, where Xamarin.Forms on Android implements them, so
			/// Device.StartTimer and Device.OpenUri fail.
			/// </summary>
			public Ticker CreateTicker() => throw new NotSupportedException();
			public string GetHash(string input) => throw new NotSupportedException();
			public string GetMD5Hash(string input) => throw new NotSupportedException();
			public Color GetNamedColor(string name) => throw new NotSupportedException();
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) => throw new NotSupportedException();
			public void QuitApplication() => throw new NotSupportedException();
			public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
		}
	}
}
