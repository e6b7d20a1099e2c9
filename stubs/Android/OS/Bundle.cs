// Stands in for Android.OS.Bundle, Build and BuildVersionCodes (Mono.Android).
using System.Collections.Generic;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Map;

		public Bundle() { Map = new Dictionary<string, object>(); }

		internal Bundle(IDictionary<string, object> map) { Map = new Dictionary<string, object>(map); }

		public string GetString(string key) => Map.TryGetValue(key, out var value) ? value as string : null;
	}

	public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29 }

	public static class Build
	{
		public static string Model => "Console phone";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
			public static string Release => "10";
		}
	}
}
