// Stands in for Android.Preferences.PreferenceManager (Mono.Android): the app's default shared
// preferences, one store for the whole phone.
using Android.Content;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		internal static ISharedPreferences Default { get; set; } = new SharedPreferences();

		public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Default;
	}
}
