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
	public interface IDialogInterface { void Dismiss(); void Cancel(); }

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }

		public int Which { get; private set; }
	}
}

namespace Android.App
{
	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context) { Context = context; }

		public Context Context { get; private set; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public string Title { get; protected set; }
		public View View { get; protected set; }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		public void SetTitle(string title) => Title = title;
		public void SetTitle(int titleId) => Title = Context.Resources.GetString(titleId);
		public void SetCancelable(bool cancelable) => Cancelable = cancelable;
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetContentView(View view) => View = view;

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

		public void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons =
			new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get; private set; }
		public IReadOnlyDictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons => _buttons;

		public void SetMessage(string message) => Message = message;
		public Button GetButton(int whichButton) => _buttons.TryGetValue((DialogButtonType)whichButton, out var b) ? new Button(Context) { Text = b.Text } : null;
		public void SetView(View view) => View = view;

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) =>
			_buttons[(DialogButtonType)whichButton] = (text, handler);

		/// <summary>A press of one of the buttons: its handler runs, then the dialog goes.</summary>
		public bool PerformButton(DialogButtonType which)
		{
			if (!_buttons.TryGetValue(which, out var button)) return false;
			button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
			Dismiss();
			return true;
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			readonly List<Action<AlertDialog>> _setup = new List<Action<AlertDialog>>();

			public Builder(Context context) { _context = context; }

			public Builder(Context context, int themeResId) : this(context) { }

			Builder With(Action<AlertDialog> action) { _setup.Add(action); return this; }
			string Text(int resId) => _context.Resources.GetString(resId);

			public Builder SetTitle(string title) => With(d => d.SetTitle(title));
			public Builder SetTitle(int titleId) => SetTitle(Text(titleId));
			public Builder SetMessage(string message) => With(d => d.SetMessage(message));
			public Builder SetMessage(int messageId) => SetMessage(Text(messageId));
			public Builder SetView(View view) => With(d => d.SetView(view));
			public Builder SetCancelable(bool cancelable) => With(d => d.SetCancelable(cancelable));
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Text(textId), handler);

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(_context);
				_setup.ForEach(s => s(dialog));
				return dialog;
			}

			public AlertDialog Show()
			{
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		public bool Indeterminate { get; set; }

		public override void Show()
		{
			base.Show();
			Android.Phone.Os.ProgressShown.Add(this);
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) =>
			Show(context, title, message, indeterminate, false);

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
			dialog.SetTitle(title);
			dialog.SetMessage(message);
			dialog.SetCancelable(cancelable);
			dialog.Show();
			return dialog;
		}
	}

	public class DatePickerDialog : AlertDialog
	{
		readonly IOnDateSetListener _listener;

		public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			_listener = listener;
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) =>
			{
				_listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
				DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
			});
			SetButton((int)DialogButtonType.Negative, "Cancel", null);
		}

		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : this(context, 0, listener, year, monthOfYear, dayOfMonth) { }

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : this(context, 0, (IOnDateSetListener)null, year, monthOfYear, dayOfMonth)
		{
			DateSet += callBack;
		}

		public DatePickerDialog(Context context, int themeResId, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : this(context, callBack, year, monthOfYear, dayOfMonth) { }

		public DatePicker DatePicker { get; private set; }

		public event EventHandler<DateSetEventArgs> DateSet;

		public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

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

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }

			public int Year { get; private set; }
			public int MonthOfYear { get; private set; }
			public int DayOfMonth { get; private set; }
			public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		readonly IOnTimeSetListener _listener;

		public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			_listener = listener;
			TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) =>
			{
				_listener?.OnTimeSet(TimePicker, TimePicker.Hour, TimePicker.Minute);
				TimeSet?.Invoke(this, new TimeSetEventArgs(TimePicker.Hour, TimePicker.Minute));
			});
			SetButton((int)DialogButtonType.Negative, "Cancel", null);
		}

		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : this(context, 0, listener, hourOfDay, minute, is24HourView) { }

		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : this(context, 0, (IOnTimeSetListener)null, hourOfDay, minute, is24HourView)
		{
			TimeSet += callBack;
		}

		public TimePickerDialog(Context context, int themeResId, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : this(context, callBack, hourOfDay, minute, is24HourView) { }

		public TimePicker TimePicker { get; private set; }

		public event EventHandler<TimeSetEventArgs> TimeSet;

		public void UpdateTime(int hourOfDay, int minute) { TimePicker.Hour = hourOfDay; TimePicker.Minute = minute; }

		/// <summary>The user picks a time and confirms.</summary>
		public void Pick(int hourOfDay, int minute)
		{
			UpdateTime(hourOfDay, minute);
			PerformButton(DialogButtonType.Positive);
		}

		public interface IOnTimeSetListener
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }

			public int HourOfDay { get; private set; }
			public int Minute { get; private set; }
		}
	}
}
