// Stands in for Android.Content.ISharedPreferences and its editor (Mono.Android): typed key/value
// pairs; reading a value as another type than it was stored with fails, as on Android.
using System.Collections.Generic;

namespace Android.Content
{
	public interface ISharedPreferences
	{
		bool Contains(string key);
		bool GetBoolean(string key, bool defValue);
		string GetString(string key, string defValue);
		long GetLong(string key, long defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
	}

	internal class SharedPreferences : ISharedPreferences
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
		public string GetString(string key, string defValue) => Get(key, defValue);
		public long GetLong(string key, long defValue) => Get(key, defValue);
		public ISharedPreferencesEditor Edit() => new Editor(this);

		T Get<T>(string key, T defValue) { lock (_values) return _values.TryGetValue(key, out var value) ? (T)value : defValue; }

		class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences _owner;
			readonly List<System.Action<Dictionary<string, object>>> _changes = new List<System.Action<Dictionary<string, object>>>();

			public Editor(SharedPreferences owner) { _owner = owner; }

			ISharedPreferencesEditor Put(string key, object value)
			{
				_changes.Add(v => { if (value == null) v.Remove(key); else v[key] = value; });
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
			public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
			public ISharedPreferencesEditor Remove(string key) => Put(key, null);
			/// <summary>
			/// Changes are applied in call order, so a Clear after a Put erases that value here,
			/// whereas Android always applies Clear first on commit.
			/// </summary>
			public ISharedPreferencesEditor Clear() { _changes.Add(v => v.Clear()); return this; }
			public bool Commit() { lock (_owner._values) _changes.ForEach(c => c(_owner._values)); _changes.Clear(); return true; }
		}
	}
}
