// Stands in for Android.OS.Bundle, Build and BuildVersionCodes (Mono.Android).
namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public enum BuildVersionCodes { O = 26, Q = 29 }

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
