// Stands in for Android.Preferences.PreferenceActivity and its preferences (Mono.Android): the screen is
// read from Resources/xml/NAME.xml; each preference shows and writes its value in the default shared
// preferences (defaults written when first shown, as on Android).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Preferences
{
	public class Preference : Java.Lang.Object
	{
		public string Key { get; internal set; }
		public string Title { get; internal set; }
		public string Kind { get; internal set; }
		internal string[] EntryValues;
		internal string[] Entries;

		static ISharedPreferences Shared => PreferenceManager.Default;

		/// <summary>The value as the screen shows it.</summary>
		public string Value
		{
			get
			{
				if (Kind == "CheckBoxPreference" || Kind == "SwitchPreference") return Shared.GetBoolean(Key, false) ? "on" : "off";
				var value = Shared.GetString(Key, "");
				var index = EntryValues == null ? -1 : System.Array.IndexOf(EntryValues, value);
				return index >= 0 && Entries != null && index < Entries.Length ? Entries[index] : value;
			}
		}

		public bool Toggle()
		{
			if (Kind != "CheckBoxPreference" && Kind != "SwitchPreference") return false;
			Shared.Edit().PutBoolean(Key, !Shared.GetBoolean(Key, false)).Commit();
			return true;
		}

		public bool SetText(string text)
		{
			if (Kind != "EditTextPreference") return false;
			Shared.Edit().PutString(Key, text).Commit();
			return true;
		}

		public bool Select(int position)
		{
			if (EntryValues == null || position < 0 || position >= EntryValues.Length) return false;
			Shared.Edit().PutString(Key, EntryValues[position]).Commit();
			return true;
		}
	}

	public class PreferenceActivity : Android.App.Activity
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		public List<Preference> Preferences { get; } = new List<Preference>();

		public void AddPreferencesFromResource(int preferencesResId)
		{
			var file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "xml", Android.Phone.Os.ResourceName("Xml", preferencesResId) + ".xml");
			// Only elements with an android:key become preferences, so keyless ones such as
			// categories are not listed, unlike Android, which shows them in the hierarchy.
			foreach (var element in XDocument.Load(file).Root.Descendants().Where(e => e.Attribute(AndroidNs + "key") != null))
			{
				var preference = new Preference
				{
					Key = (string)element.Attribute(AndroidNs + "key"),
					Kind = element.Name.LocalName,
					Title = Android.Phone.Layouts.ResolveText((string)element.Attribute(AndroidNs + "title")),
					Entries = Array((string)element.Attribute(AndroidNs + "entries")),
					EntryValues = Array((string)element.Attribute(AndroidNs + "entryValues"))
				};
				var defaultValue = (string)element.Attribute(AndroidNs + "defaultValue");
				if (defaultValue != null && !PreferenceManager.Default.Contains(preference.Key))
				{
					var editor = PreferenceManager.Default.Edit();
					if (preference.Kind == "CheckBoxPreference" || preference.Kind == "SwitchPreference") editor.PutBoolean(preference.Key, defaultValue == "true");
					else editor.PutString(preference.Key, Android.Phone.Layouts.ResolveText(defaultValue));
					editor.Commit();
				}
				Preferences.Add(preference);
			}
		}

		static string[] Array(string reference) =>
			reference != null && reference.StartsWith("@array/") ? Android.Phone.Layouts.GetStringArray(reference.Substring(7)) : null;
	}
}
