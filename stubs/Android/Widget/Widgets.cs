// Stands in for Android.Widget (Mono.Android): text views, buttons, switches, images, layouts, Toast,
// date and time pickers.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		string _text = "";

		public TextView(Context context) : base(context) { }

		public virtual string Text
		{
			get => _text;
			set
			{
				var before = _text;
				_text = value ?? "";
				// Setting the same text again raises no AfterTextChanged here, unlike Android,
				// which notifies its watchers on every SetText.
				if (before == _text) return;
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
			}
		}

		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public void SetTextColor(Color color) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }

		protected override bool DefaultClickable => true;
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }

		protected override bool DefaultClickable => true;
	}

	public class CompoundButton : Button
	{
		bool _checked;

		public CompoundButton(Context context) : base(context) { }

		/// <summary>
		/// PerformClick only runs Click handlers and does not toggle here, unlike Android, where a
		/// click on a CompoundButton toggles it first.
		/// </summary>
		public bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value) return;
				_checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
			}
		}

		public void Toggle() => Checked = !Checked;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs { }
	}

	public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		public void SetImageResource(int resId) { }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }

		protected override bool DefaultClickable => true;
	}

	public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

	public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

	public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }

	public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }


	public enum ToastLength { Short = 0 }

	public class Toast : Java.Lang.Object
	{
		readonly string _text;

		Toast(string text) { _text = text; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show() => Android.Phone.Os.Toasts.Add(_text);
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context) : base(context) { }

		/// <summary>Earliest date the user may pick, in milliseconds since the Unix epoch (UTC).</summary>
		public long MinDate { get; set; } = long.MinValue;
		/// <summary>
		/// Left unset, the limits span all of long here, unlike Android, whose date pickers default
		/// to the years 1900 to 2100.
		/// </summary>
		public long MaxDate { get; set; } = long.MaxValue;
		public int Year { get; internal set; }
		/// <summary>Month of the year, from 0.</summary>
		public int Month { get; internal set; }
		public int DayOfMonth { get; internal set; }

		internal void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker(Context context) : base(context) { }

		public int Hour { get; internal set; }
		public int Minute { get; internal set; }
	}
}

namespace Android.Text
{
	public class AfterTextChangedEventArgs : EventArgs { }
}

namespace Android.Text.Method
{
	public interface IMovementMethod { }

	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}
