// Stands in for Android.Content.Intent, ActivityFlags and Android.Net.Uri (Mono.Android).
using System;
using System.Collections.Generic;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		ClearTop = 0x04000000,
		ClearTask = 0x00008000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryHome = "android.intent.category.HOME";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		public Intent() { }

		public Intent(string action) { Action = action; }

		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Intent(Context packageContext, Type type) { Component = type; }

		public Intent(Intent other)
		{
			Action = other.Action; Data = other.Data; Component = other.Component; Flags = other.Flags;
			Categories.UnionWith(other.Categories);
			foreach (var pair in other.ExtrasMap) ExtrasMap[pair.Key] = pair.Value;
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string DataString => Data?.ToString();
		public Type Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public ISet<string> Categories { get; } = new HashSet<string>();
		internal Dictionary<string, object> ExtrasMap { get; } = new Dictionary<string, object>();

		/// <summary>
		/// This gives an empty Bundle without any of the stored values, while Android returns a
		/// bundle that holds the extras.
		/// </summary>
		public Android.OS.Bundle Extras => ExtrasMap.Count == 0 ? null : new Android.OS.Bundle();

		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		/// <summary>
		/// The MIME type is dropped here, while Android stores it and clears Data.
		/// </summary>
		public Intent SetType(string type) => this;
		public Intent AddCategory(string category) { Categories.Add(category); return this; }

		public Intent PutExtra(string name, string value) { ExtrasMap[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { ExtrasMap[name] = value; return this; }
		public Intent PutExtra(string name, Intent value) { ExtrasMap[name] = value; return this; }

		public bool HasExtra(string name) => ExtrasMap.ContainsKey(name);
		public string GetStringExtra(string name) => ExtrasMap.TryGetValue(name, out var value) ? value as string : null;

		/// <summary>
		/// The title is dropped here, while Android puts it into the chooser intent as its title
		/// extra.
		/// </summary>
		public static Intent CreateChooser(Intent target, string title) =>
			new Intent(ActionChooser).PutExtra(ExtraIntent, target);
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _text;

		Uri(string text) { _text = text; }

		public static Uri Parse(string uriString) => new Uri(uriString);

		System.Uri Parsed => System.Uri.TryCreate(_text, System.UriKind.Absolute, out var uri) ? uri : null;

		public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null;

		public string Host => Parsed?.Host is string host && host.Length > 0 ? host : null;

		public string Path => Parsed?.AbsolutePath;

		public string LastPathSegment
		{
			get
			{
				var segments = (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
				return segments.Length == 0 ? null : System.Uri.UnescapeDataString(segments[^1]);
			}
		}

		public override string ToString() => _text;
	}
}
