// Stands in for Plugin.Settings (Xam.Plugins.Settings): CrossSettings.Current, kept in the default
// shared preferences as on Android (DateTime as its binary form in a long).
using System;
using Android.Preferences;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		string GetValueOrDefault(string key, string defaultValue, string fileName = null);
		bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
		DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
		bool AddOrUpdateValue(string key, string value, string fileName = null);
		bool AddOrUpdateValue(string key, bool value, string fileName = null);
		bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
		void Remove(string key, string fileName = null);
	}
}

namespace Plugin.Settings
{
	using Plugin.Settings.Abstractions;

	public static class CrossSettings
	{
		public static ISettings Current { get; } = new SettingsImplementation();

		class SettingsImplementation : ISettings
		{
			/// <summary>
			/// Every member ignores fileName and uses the default preferences, unlike the plugin on
			/// Android, which keeps values given a fileName in a separate preferences file of that
			/// name.
			/// </summary>
			static Android.Content.ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

			public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Preferences.GetString(key, defaultValue);
			public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Preferences.GetBoolean(key, defaultValue);
			public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) =>
				Preferences.Contains(key) ? DateTime.FromBinary(Preferences.GetLong(key, 0)) : defaultValue;

			public bool AddOrUpdateValue(string key, string value, string fileName = null) => Preferences.Edit().PutString(key, value).Commit();
			public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Preferences.Edit().PutBoolean(key, value).Commit();
			public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Preferences.Edit().PutLong(key, value.ToBinary()).Commit();

			public void Remove(string key, string fileName = null) => Preferences.Edit().Remove(key).Commit();
		}
	}
}
