// Stands in for Microsoft.AppCenter with Analytics and Crashes: calls are recorded in memory, nothing
// is sent or printed.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static string AppSecret { get; private set; }

		public static IList<Type> Services { get; } = new List<Type>();

		public static void Start(string appSecret, params Type[] services)
		{
			AppSecret = appSecret;
			foreach (var service in services)
				if (!Services.Contains(service)) Services.Add(service);
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public class Analytics
	{
		public static IList<string> TrackedEvents { get; } = new List<string>();

		/// <summary>
		/// The properties are dropped here and only the event name is kept, unlike App Center,
		/// which sends both.
		/// </summary>
		public static void TrackEvent(string name, IDictionary<string, string> properties = null) => TrackedEvents.Add(name);
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public class Crashes
	{
		public static IList<Exception> TrackedErrors { get; } = new List<Exception>();

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null) => TrackedErrors.Add(exception);
	}
}
