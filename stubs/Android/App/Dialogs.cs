// Stands in for the dialogs of Android.App (Mono.Android): Dialog, AlertDialog with its Builder,
// ProgressDialog, DatePickerDialog and TimePickerDialog. A shown dialog sits over its activity until
// dismissed; the device presses its buttons and answers the pickers.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
	public class DialogClickEventArgs : EventArgs { }
}

namespace Android.App
{
	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context) { Context = context; }

		public Context Context { get; private set; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public string Title { get; protected set; }
		public View View { get; protected set; }

		internal event EventHandler DismissEvent;

		public void SetTitle(string title) => Title = title;
		public void SetCancelable(bool cancelable) => Cancelable = cancelable;

		public virtual void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			Android.Phone.Os.Dialogs.Remove(this);
			Android.Phone.Os.Dialogs.Add(this);
		}

		internal void Hide()
		{
			IsShowing = false;
			Android.Phone.Os.Dialogs.Remove(this);
		}

		public void Dismiss()
		{
			if (!IsShowing) return;
			Hide();
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Cancel only dismisses in this stub, whereas Android also notifies a cancel listener
		/// before dismissing.
		/// </summary>
		public void Cancel() => Dismiss();
	}

	public class AlertDialog : Dialog
	{
		readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons =
			new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get; private set; }
		public IReadOnlyDictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons => _buttons;

		public void SetMessage(string message) => Message = message;
		/// <summary>
		/// Returns a new Button carrying only the text, so setting its colour changes no shown
		/// button, unlike Android, which returns the dialog's own button.
		/// </summary>
		public Button GetButton(int whichButton) => _buttons.TryGetValue((DialogButtonType)whichButton, out var b) ? new Button(Context) { Text = b.Text } : null;
		public void SetView(View view) => View = view;

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) =>
			_buttons[(DialogButtonType)whichButton] = (text, handler);

		/// <summary>A press of one of the buttons: its handler runs, then the dialog goes.</summary>
		public bool PerformButton(DialogButtonType which)
		{
			if (!_buttons.TryGetValue(which, out var button)) return false;
			button.Handler?.Invoke(this, new DialogClickEventArgs());
			Dismiss();
			return true;
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			readonly List<Action<AlertDialog>> _setup = new List<Action<AlertDialog>>();

			public Builder(Context context) { _context = context; }

			Builder With(Action<AlertDialog> action) { _setup.Add(action); return this; }

			public Builder SetTitle(string title) => With(d => d.SetTitle(title));
			public Builder SetMessage(string message) => With(d => d.SetMessage(message));
			public Builder SetView(View view) => With(d => d.SetView(view));
			public Builder SetCancelable(bool cancelable) => With(d => d.SetCancelable(cancelable));
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Negative, text, handler));

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(_context);
				_setup.ForEach(s => s(dialog));
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		public override void Show()
		{
			base.Show();
			Android.Phone.Os.ProgressShown.Add(this);
		}

		/// <summary>
		/// The indeterminate argument is ignored in this stub, unlike Android, which sets the
		/// progress bar's indeterminate mode from it.
		/// </summary>
		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
		{
			var dialog = new ProgressDialog(context);
			dialog.SetTitle(title);
			dialog.SetMessage(message);
			dialog.SetCancelable(false);
			dialog.Show();
			return dialog;
		}
	}

	public class DatePickerDialog : AlertDialog
	{
		readonly IOnDateSetListener _listener;

		/// <summary>
		/// themeResId is ignored in this stub, unlike Android, which styles the dialog with that
		/// theme. The button captions are fixed English text, not the system's localized ones.
		/// </summary>
		public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			_listener = listener;
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) => _listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
			SetButton((int)DialogButtonType.Negative, "Cancel", null);
		}

		public DatePicker DatePicker { get; private set; }

		/// <summary>The user picks a date and confirms (false when it lies before MinDate or after MaxDate).</summary>
		public bool Pick(DateTime date)
		{
			var minDay = DatePicker.MinDate == long.MinValue ? DateTime.MinValue : DateTimeOffset.FromUnixTimeMilliseconds(DatePicker.MinDate).ToLocalTime().Date;
			var maxDay = DatePicker.MaxDate == long.MaxValue ? DateTime.MaxValue : DateTimeOffset.FromUnixTimeMilliseconds(DatePicker.MaxDate).ToLocalTime().Date;
			if (date.Date < minDay || date.Date > maxDay) return false;
			DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
			return PerformButton(DialogButtonType.Positive);
		}

		public interface IOnDateSetListener
		{
			void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		readonly IOnTimeSetListener _listener;

		/// <summary>
		/// Both themeResId and is24HourView are ignored in this stub, unlike Android, which uses
		/// them for the theme and the clock format.
		/// </summary>
		public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			_listener = listener;
			TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) => _listener?.OnTimeSet(TimePicker, TimePicker.Hour, TimePicker.Minute));
			SetButton((int)DialogButtonType.Negative, "Cancel", null);
		}

		public TimePicker TimePicker { get; private set; }

		/// <summary>The user picks a time and confirms.</summary>
		public void Pick(int hourOfDay, int minute)
		{
			TimePicker.Hour = hourOfDay;
			TimePicker.Minute = minute;
			PerformButton(DialogButtonType.Positive);
		}

		public interface IOnTimeSetListener
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}
	}
}
