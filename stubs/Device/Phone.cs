// The console phone (no counterpart on a phone): boots the app on the stand-in Android (stubs/Android),
// runs each typed command on the one UI thread and describes the screen afterwards. Callable in-process
// (Start, Execute) for tests; the phone's state is static, so one phone at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Phone;
using Android.Preferences;
using Android.Views;
using Android.Widget;

namespace Device
{
	public class Phone
	{
		static readonly TimeSpan Patience = TimeSpan.FromSeconds(60);
		readonly List<string> _notes = new List<string>();

		/// <summary>A fresh phone: presets the preferences (true/false as booleans, else strings), gives the app's
		/// messaging service a token, starts the MainLauncher activity; returns the screen.</summary>
		public string Start(params string[] prefs)
		{
			var app = typeof(DalvoLio.WMS.Publication.Mobile.UI.Android.Resource).Assembly;
			Os.Boot(app);
			var editor = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
			foreach (var pref in prefs)
			{
				var pair = pref.Split('=', 2);
				if (pair.Length < 2) continue;
				if (bool.TryParse(pair[1], out var flag)) editor.PutBoolean(pair[0], flag);
				else editor.PutString(pair[0], pair[1]);
			}
			editor.Commit();

			Run(() =>
			{
				var service = MessagingService();
				service?.OnNewToken("device-token-" + Guid.NewGuid().ToString("N"));
				Os.Launch();
			});
			return Screen();
		}

		static Firebase.Messaging.FirebaseMessagingService MessagingService()
		{
			var type = Os.App.GetTypes().FirstOrDefault(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract);
			return type == null ? null : (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
		}

		/// <summary>Runs one command and returns the screen after it (or what went wrong).</summary>
		public string Execute(string command)
		{
			var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return Screen();
			Run(() => Do(words, command.Trim()));
			return Screen();
		}

		void Run(Action action)
		{
			try
			{
				UiThread.Instance.Run(action, Patience);
			}
			catch (Exception e)
			{
				_notes.Add("app crashed: " + e);
			}
		}

		void Note(string text) => _notes.Add(text);

		void Do(string[] w, string line)
		{
			string Arg(int i) => i < w.Length ? w[i] : null;
			int? Number(int i) => int.TryParse(Arg(i), out var n) ? n : (int?)null;

			switch (w[0])
			{
				case "screen": break;
				case "tap": Tap(Arg(1), Number(2), false); break;
				case "longtap": Tap(Arg(1), Number(2), true); break;
				case "type": Type(Arg(1), line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? ""); break;
				case "check": Check(Arg(1)); break;
				case "select": Select(Arg(1), Number(2)); break;
				case "date": PickDate(Arg(1)); break;
				case "time": PickTime(Arg(1)); break;
				case "dialog": PressDialog(Arg(1)); break;
				case "touch": Os.Touch(float.Parse(Arg(1) ?? "0", CultureInfo.InvariantCulture), float.Parse(Arg(2) ?? "0", CultureInfo.InvariantCulture)); break;
				case "back": Os.Back(); break;
				case "push": Push(w.Skip(1)); break;
				case "notification": if (!Os.OpenNotification()) Note("no notification"); break;
				case "launch": Os.Launch(); break;
				case "open": Os.Open(Arg(1)); break;
				default: Note("unknown command: " + w[0]); break;
			}
		}

		#region Commands

		Dialog TopDialog => Os.Outside == null ? Os.Dialogs.LastOrDefault(d => d.Context == Os.Top && d.IsShowing) : null;

		/// <summary>The views a touch can reach: those of the open dialog, else the activity's.</summary>
		View Root => TopDialog != null ? TopDialog.View : Os.Outside == null ? (Os.Top == null ? null : Os.ContentOf(Os.Top)) : null;

		static bool Shown(View view)
		{
			for (var v = view; v != null; v = v.Parent)
				if (v.Visibility != ViewStates.Visible) return false;
			return true;
		}

		/// <summary>Visible views of the screen, with the list (and row) they sit in.</summary>
		static IEnumerable<(View View, AdapterView List, int Row)> Visible(View root)
		{
			if (root == null || root.Visibility != ViewStates.Visible) yield break;
			yield return (root, null, -1);
			if (root is AdapterView list && !(root is Spinner))
			{
				var rows = list.Rows;
				for (int row = 0; row < rows.Count; row++)
					foreach (var item in Visible(rows[row]))
						yield return (item.View, item.List ?? list, item.List == null ? row : item.Row);
			}
			if (root is ViewGroup group)
				foreach (var child in group.Children.ToList())
					foreach (var item in Visible(child))
						yield return item;
		}

		View Find(string id, int? row = null)
		{
			var named = Visible(Root).Where(v => Os.IdName(v.View.Id) == id).ToList();
			var match = named.FirstOrDefault(v => row == null ? v.List == null : v.Row == row);
			if (match.View == null && row == null) match = named.FirstOrDefault();
			// Outside lists, N picks the N-th view of that id (a layout shown twice, as by two fragments).
			if (match.View == null && row != null && named.All(v => v.List == null)) match = named.ElementAtOrDefault(row.Value);
			if (match.View == null) Note($"no view {id}{(row == null ? "" : " in row " + row)} on the screen");
			return match.View;
		}

		Preference FindPreference(string key) =>
			Os.Outside == null && Os.Top is PreferenceActivity settings ? settings.Preferences.FirstOrDefault(p => p.Key == key) : null;

		void Tap(string id, int? row, bool longTap)
		{
			var target = Visible(Root).FirstOrDefault(v => Os.IdName(v.View.Id) == id).View;
			if (row != null && target is AdapterView list)
			{
				if (!list.Enabled) { Note(id + " is disabled"); return; }
				// A row view with its own click handler takes the tap itself, as on Android.
				var rowView = row < list.Rows.Count && !(list is Spinner) ? list.Rows[row.Value] : null;
				var done = longTap ? list.PerformItemLongClick(row.Value)
					: rowView != null && rowView.Clickable ? rowView.PerformClick()
					: list is ExpandableListView expandable ? expandable.PerformGroupClick(row.Value)
					: list.PerformItemClick(row.Value);
				if (!done) Note($"row {row} of {id} takes no tap");
				return;
			}
			if (row != null && target is TabHost tabs)
			{
				var indicator = tabs.TabWidget.GetChildTabViewAt(row.Value);
				if (indicator == null || !indicator.Enabled) Note($"tab {row} of {id} is not there or disabled");
				else tabs.CurrentTab = row.Value;
				return;
			}
			if (longTap) { Note("longtap needs a list and a row"); return; }

			var view = Find(id, row);
			if (view == null) return;
			for (var v = view; v != null; v = v.Parent)
			{
				if (!v.Enabled) { Note(id + " is disabled"); return; }
				if (v.Clickable) { v.PerformClick(); return; }
			}
			Note(id + " takes no tap");
		}

		void Type(string id, string text)
		{
			var preference = FindPreference(id);
			if (preference != null) { if (!preference.SetText(text)) Note(id + " takes no text"); return; }
			var view = Find(id);
			if (view == null) return;
			if (view is EditText edit && edit.Enabled) edit.Text = text;
			else Note(id + " takes no text");
		}

		void Check(string id)
		{
			var preference = FindPreference(id);
			if (preference != null) { if (!preference.Toggle()) Note(id + " is no check box"); return; }
			var view = Find(id);
			if (view == null) return;
			if (view is CompoundButton button && button.Enabled) button.Toggle();
			else Note(id + " is no enabled switch");
		}

		void Select(string id, int? position)
		{
			var preference = FindPreference(id);
			if (preference != null) { if (position == null || !preference.Select(position.Value)) Note($"{id} has no position {position}"); return; }
			var view = Find(id);
			if (view == null) return;
			if (view is Spinner spinner && spinner.Enabled && position != null && spinner.PerformItemClick(position.Value)) return;
			Note($"{id} is no enabled spinner with position {position}");
		}

		void PickDate(string text)
		{
			if (!(TopDialog is DatePickerDialog picker)) { Note("no date picker is open"); return; }
			if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) { Note("date: YYYY-MM-DD"); return; }
			if (!picker.Pick(date)) Note($"the picker offers no {text}");
		}

		void PickTime(string text)
		{
			if (!(TopDialog is TimePickerDialog picker)) { Note("no time picker is open"); return; }
			if (!TimeSpan.TryParseExact(text, @"h\:mm", CultureInfo.InvariantCulture, out var time)) { Note("time: HH:MM"); return; }
			picker.Pick(time.Hours, time.Minutes);
		}

		void PressDialog(string button)
		{
			if (!(TopDialog is AlertDialog dialog)) { Note("no dialog is open"); return; }
			var which = button == "positive" ? DialogButtonType.Positive : button == "negative" ? DialogButtonType.Negative : DialogButtonType.Neutral;
			if (!dialog.PerformButton(which)) Note("the dialog has no " + button + " button");
		}

		void Push(IEnumerable<string> pairs)
		{
			// A word without '=' goes on the value before it, so a text may hold spaces.
			var data = new Dictionary<string, string>();
			string key = null;
			foreach (var pair in pairs.Select(p => p.Split('=', 2)))
			{
				if (pair.Length == 2) data[key = pair[0]] = pair[1];
				else if (key != null) data[key] += " " + pair[0];
			}
			var service = MessagingService();
			if (service == null) Note("the app has no messaging service");
			else service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(data));
		}

		#endregion

		#region Screen

		/// <summary>The screen: the activity (or what shows instead), its visible views with ids, list rows,
		/// open dialogs, then what happened since the last command (toasts, busy dialogs, other apps).</summary>
		public string Screen()
		{
			var s = new StringBuilder();
			var top = Os.Top;
			if (Os.Outside != null) s.AppendLine($"[{Os.Outside}]");
			else if (top == null) s.AppendLine("[no activity]");
			else
			{
				s.AppendLine($"[{top.GetType().Name}]");
				if (top is PreferenceActivity settings)
					foreach (var p in settings.Preferences)
						s.AppendLine($"  {p.Kind} {p.Key} \"{p.Title}\" = {p.Value}");
				Describe(Os.ContentOf(top), s, "  ");
				foreach (var dialog in Os.Dialogs.Where(d => d.Context == top && d.IsShowing && !(d is ProgressDialog)))
					DescribeDialog(dialog, s);
				foreach (var busy in Os.Dialogs.OfType<ProgressDialog>().Where(d => d.Context == top && d.IsShowing))
					s.AppendLine($"  busy: {busy.Message}");
			}
			foreach (var shown in Os.ProgressShown.Distinct()) s.AppendLine($"progress shown: {shown.Message}");
			foreach (var toast in Os.Toasts) s.AppendLine($"toast: {toast}");
			foreach (var e in Os.Events) s.AppendLine(e);
			foreach (var note in _notes) s.AppendLine("! " + note);
			Os.ProgressShown.Clear(); Os.Toasts.Clear(); Os.Events.Clear(); _notes.Clear();
			return s.ToString().TrimEnd();
		}

		static void DescribeDialog(Dialog dialog, StringBuilder s)
		{
			switch (dialog)
			{
				case DatePickerDialog date:
					var min = date.DatePicker.MinDate == long.MinValue ? "" : " from " + DateTimeOffset.FromUnixTimeMilliseconds(date.DatePicker.MinDate).ToLocalTime().ToString("yyyy-MM-dd");
					var max = date.DatePicker.MaxDate == long.MaxValue ? "" : " until " + DateTimeOffset.FromUnixTimeMilliseconds(date.DatePicker.MaxDate).ToLocalTime().ToString("yyyy-MM-dd");
					s.AppendLine($"  date picker: {date.DatePicker.Year:0000}-{date.DatePicker.Month + 1:00}-{date.DatePicker.DayOfMonth:00}{min}{max}");
					return;
				case TimePickerDialog time:
					s.AppendLine($"  time picker: {time.TimePicker.Hour:00}:{time.TimePicker.Minute:00}");
					return;
				case AlertDialog alert:
					s.AppendLine($"  dialog: {alert.Title}{(string.IsNullOrEmpty(alert.Title) ? "" : " | ")}{alert.Message}");
					if (alert.View != null) Describe(alert.View, s, "    ");
					foreach (var button in alert.Buttons)
						s.AppendLine($"    {button.Key.ToString().ToLowerInvariant()}: {button.Value.Text}");
					return;
				default:
					s.AppendLine($"  dialog: {dialog.Title}");
					if (dialog.View != null) Describe(dialog.View, s, "    ");
					return;
			}
		}

		static void Describe(View view, StringBuilder s, string indent)
		{
			if (view == null || view.Visibility != ViewStates.Visible) return;
			var name = Os.IdName(view.Id);
			if (name != null)
			{
				s.Append(indent).Append(view.Kind ?? view.GetType().Name).Append(' ').Append(name);
				if (view is CompoundButton button) s.Append(button.Checked ? " [on]" : " [off]");
				if (view is TextView text && (text.Text.Length > 0 || view is EditText)) s.Append(" \"").Append(text.Text.Replace("\n", "\\n")).Append('"');
				if (!view.Enabled) s.Append(" (disabled)");
				if (view is Spinner spinner) s.Append($" selected {spinner.SelectedItemPosition}");
				s.AppendLine();
				indent += "  ";
			}
			switch (view)
			{
				case TabHost tabs:
					for (int i = 0; i < tabs.Tabs.Count; i++)
					{
						var indicator = tabs.TabWidget.GetChildTabViewAt(i);
						var label = string.Join(" ", Layouts.Descendants(indicator).OfType<TextView>().Select(t => t.Text).Where(t => t.Length > 0));
						s.AppendLine($"{indent}tab {i} \"{label}\"{(indicator.Enabled ? "" : " (disabled)")}{(i == tabs.CurrentTab ? " *" : "")}");
					}
					break;
				case AdapterView list:
					var rows = list.Rows;
					for (int i = 0; i < rows.Count; i++)
					{
						// A row that is one text view without an id (as an ArrayAdapter's item) shows its text.
						var text = rows[i] is TextView t && Os.IdName(t.Id) == null ? $" \"{t.Text}\"" : "";
						s.AppendLine($"{indent}row {i}{(list is Spinner sp && sp.SelectedItemPosition == i ? " *" : "")}{text}");
						Describe(rows[i], s, indent + "  ");
					}
					if (list is ListView listView)
						foreach (var footer in listView.Footers) Describe(footer, s, indent);
					break;
			}
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList()) Describe(child, s, indent);
		}

		#endregion
	}
}
