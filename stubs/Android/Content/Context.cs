// Stands in for Android.Content.Context (Mono.Android): what the app reaches through a context.
using System;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string LayoutInflaterService = "layout_inflater";

		static readonly Android.App.NotificationManager NotificationManager = new Android.App.NotificationManager();

		public virtual Context ApplicationContext => Android.App.Application.Context;

		public virtual string PackageName => (string)PackageManager.Manifest.Attribute("package");

		public virtual PackageManager PackageManager { get; } = new PackageManager();

		public ApplicationInfo ApplicationInfo => new ApplicationInfo();

		public Resources Resources => Resources.Instance;

		public Resources.Theme Theme { get; } = new Resources.Theme();

		public AssetManager Assets { get; } = new AssetManager();

		public string GetString(int resId) => Resources.GetString(resId);

		public object GetSystemService(string name)
		{
			switch (name)
			{
				case NotificationService: return NotificationManager;
				case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
				default: return null;
			}
		}

		public void StartActivity(Intent intent) => Android.Phone.Os.StartActivity(this, intent, -1);

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
	}
}

namespace Android.Content.PM
{
	public class ApplicationInfo : Java.Lang.Object
	{
		static readonly System.Xml.Linq.XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		/// <summary>The application's label from the manifest (a @string/ reference resolved).</summary>
		public string LoadLabel(PackageManager pm)
		{
			var label = (string)PackageManager.Manifest.Element("application")?.Attribute(AndroidNs + "label") ?? "";
			return Android.Phone.Layouts.ResolveText(label);
		}
	}
}

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		/// <summary>
		/// Fixed here at 1080 by 1920 pixels, where Android reports the real screen of the device.
		/// </summary>
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920 };

		public string GetString(int id) => Android.Phone.Layouts.GetString(id);

		public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Android.Phone.Layouts.GetDrawable(Android.Phone.Os.ResourceName("Drawable", id));

		public int GetColor(int id) => Android.Phone.Layouts.GetColor(Android.Phone.Os.ResourceName("Color", id));

		public class Theme : Java.Lang.Object
		{
			/// <summary>
			/// This does nothing here, while Android applies the style's attributes to the theme.
			/// </summary>
			public void ApplyStyle(int resId, bool force) { }
		}
	}

	/// <summary>The app's Assets/ folder, copied beside its assembly.</summary>
	public class AssetManager : Java.Lang.Object
	{
		public System.IO.Stream Open(string fileName) =>
			System.IO.File.OpenRead(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
	}
}

namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
	}
}
