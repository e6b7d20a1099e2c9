// Stands in for small parts of Mono.Android: Android.Graphics (Color, Typeface), Android.Graphics.Drawables,
// Android.Media, Android.Animation, Android.Util.Log, and the preference screen (PreferenceActivity).
using System;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int _argb;

		public Color(int argb) { _argb = argb; }

		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color DarkGray => new Color(unchecked((int)0xFF444444));
		public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
		public static Color Transparent => new Color(0);

		/// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
		public static Color ParseColor(string colorString)
		{
			var hex = colorString.TrimStart('#');
			var value = Convert.ToUInt32(hex, 16);
			if (hex.Length == 6) value |= 0xFF000000;
			return new Color(unchecked((int)value));
		}

		public static implicit operator int(Color color) => color._argb;
	}

	public class Typeface : Java.Lang.Object
	{
		/// <summary>The family that the app's TypeFaceHelper replaces (Java field SERIF).</summary>
		public static Typeface Serif { get; internal set; } = new Typeface();

		/// <summary>Reads the font from the app's assets (fails when it is not there, as on Android).</summary>
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			using (mgr.Open(path)) { }
			return new Typeface();
		}

	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>Each inflated view has a drawable of its own here, so it is already mutable.</summary>
		public Drawable Mutate() => this;
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { }
	}

	/// <summary>A &lt;shape&gt; drawable.</summary>
	public class GradientDrawable : Drawable
	{
		public void SetColor(int argb) { }
	}
}

namespace Android.Media
{
	public enum AudioContentType { Sonification = 4 }
	public enum AudioUsageKind { NotificationCommunicationDelayed = 9 }
	public enum Stream { Notification = 5 }
	[Flags] public enum AudioFlags { None = 0 }
	public enum RingtoneType { Notification = 2 }

	public class AudioAttributes : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder SetContentType(AudioContentType contentType) => this;
			public Builder SetUsage(AudioUsageKind usage) => this;
			public Builder SetLegacyStreamType(Stream streamType) => this;
			public Builder SetFlags(AudioFlags flags) => this;
			public AudioAttributes Build() => new AudioAttributes();
		}
	}

	public static class RingtoneManager
	{
		public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
	}
}

namespace Android.Animation
{
	public class ValueAnimator : Java.Lang.Object
	{
		int _end;

		public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { _end = values[values.Length - 1], AnimatedValue = values[0] };

		public Java.Lang.Object AnimatedValue { get; private set; }

		public event EventHandler<AnimatorUpdateEventArgs> Update;

		/// <summary>No frames on a console: the animation jumps to its end value.</summary>
		public void Start()
		{
			AnimatedValue = _end;
			Update?.Invoke(this, new AnimatorUpdateEventArgs());
		}

		public class AnimatorUpdateEventArgs : EventArgs { }
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg) => 0;
		public static int Error(string tag, string msg) { Console.Error.WriteLine($"E/{tag}: {msg}"); return 0; }
	}
}
