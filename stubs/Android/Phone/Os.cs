// Part of the phone (the system side of Mono.Android): the app's activity stack with Android's lifecycle
// order, intent resolution against the app's [Activity]/[IntentFilter] attributes, the other apps an
// intent may open (browser, mail, calendar, home screen), dialogs, toasts and the notification shade.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.Phone
{
	public static class Os
	{
		static readonly Dictionary<string, Dictionary<string, int>> Ids = new Dictionary<string, Dictionary<string, int>>();

		public static Assembly App { get; private set; }
		public static List<Activity> Stack { get; } = new List<Activity>();
		public static Activity Top => Stack.LastOrDefault();
		/// <summary>What shows instead of the app (another app, the home screen), or null.</summary>
		public static string Outside { get; private set; }
		public static List<Dialog> Dialogs { get; } = new List<Dialog>();
		public static List<string> Toasts { get; } = new List<string>();
		public static List<ProgressDialog> ProgressShown { get; } = new List<ProgressDialog>();
		public static List<Notification> Notifications { get; } = new List<Notification>();
		/// <summary>What happened outside the app since the last look (a page opened, a mail written).</summary>
		public static List<string> Events { get; } = new List<string>();

		/// <summary>A fresh phone with the app installed: no activities, preferences, accounts or notifications.</summary>
		public static void Boot(Assembly app)
		{
			App = app;
			Ids.Clear();
			Stack.Clear();
			Outside = "home screen";
			Dialogs.Clear(); Toasts.Clear(); ProgressShown.Clear(); Notifications.Clear(); Events.Clear();
			Android.Preferences.PreferenceManager.Default = new SharedPreferences();
			Xamarin.Auth.AccountStore.Stored.Clear();
			NotificationManager.Channels.Clear();
			UiThread.Instance.Reset();
			Layouts.Reset();
		}

		#region Resources

		static Dictionary<string, int> IdsOf(string kind)
		{
			if (Ids.TryGetValue(kind, out var ids)) return ids;
			var resource = App.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
			var nested = resource.GetNestedType(kind);
			ids = nested == null ? new Dictionary<string, int>()
				: nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
					.ToDictionary(f => f.Name, f => (int)f.GetValue(null));
			return Ids[kind] = ids;
		}

		/// <summary>The name of a resource id of a kind (Id, Layout, String, Drawable, ...).</summary>
		public static string ResourceName(string kind, int id) =>
			IdsOf(kind).FirstOrDefault(p => p.Value == id).Key ?? throw new Layouts.NotFoundException($"{kind} 0x{id:x}");

		/// <summary>The id of a named resource; a platform id (@android:id/) is the app's id of that name in any case.</summary>
		public static int ResourceId(string kind, string name, bool platform = false)
		{
			var ids = IdsOf(kind);
			if (ids.TryGetValue(name, out var id)) return id;
			var match = platform ? ids.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) : null;
			return match != null ? ids[match] : platform ? -1 : throw new Layouts.NotFoundException(kind + "/" + name);
		}

		/// <summary>The id's name, or null when the app's Resource class has no such id.</summary>
		public static string IdName(int id) => id == -1 ? null : IdsOf("Id").FirstOrDefault(p => p.Value == id).Key;

		#endregion

		#region Activities

		static ActivityAttribute Attribute(Type type) => type.GetCustomAttribute<ActivityAttribute>(false);

		/// <summary>The activity's content (the views its SetContentView put there).</summary>
		public static Android.Views.View ContentOf(Activity activity) => activity.Content;

		public static Type MainLauncher => App.GetTypes().First(t => Attribute(t)?.MainLauncher == true);

		/// <summary>The tap on the app's icon: a new start, or the app's task back to the front.</summary>
		public static void Launch()
		{
			if (Stack.Count == 0)
				StartActivity(Application.Context, new Intent(Intent.ActionMain) { Component = MainLauncher }.AddCategory(Intent.CategoryLauncher), -1);
			else
				UiThread.Instance.Post(_ => BringToFront(), null);
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			var copy = new Intent(intent);
			UiThread.Instance.Post(_ => Start(from as Activity, copy, requestCode), null);
		}

		internal static void Finish(Activity activity) => UiThread.Instance.Post(_ => Destroy(activity), null);

		static void Start(Activity from, Intent intent, int requestCode)
		{
			var type = intent.Component ?? Resolve(intent);
			if (type == null)
			{
				OpenOutside(intent);
				return;
			}

			var attribute = Attribute(type);
			var previous = Top;
			Outside = null;
			if (previous != null && previous.GetType() == type && (intent.Flags.HasFlag(ActivityFlags.SingleTop) || attribute?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop))
			{
				MoveToResumed(previous);
				return;
			}
			if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && Stack.Any(a => a.GetType() == type))
			{
				var index = Stack.FindLastIndex(a => a.GetType() == type);
				foreach (var above in Stack.Skip(index).Reverse().ToList()) { above.IsFinishing = true; Destroy(above); }
				previous = Top;
			}

			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			if (requestCode >= 0) { activity.ResultTo = from; activity.RequestCodeForResult = requestCode; }
			if (previous?.State == Activity.States.Resumed) previous.PerformPause();
			Stack.Add(activity);
			activity.PerformCreate();
			if (!activity.IsFinishing)
			{
				activity.PerformStart();
				activity.PerformResume();
			}
			if (previous != null && previous.State == Activity.States.Paused) previous.PerformStop();
			if (previous != null && Attribute(previous.GetType())?.NoHistory == true && !previous.IsFinishing)
			{
				previous.IsFinishing = true;
				Destroy(previous);
			}
		}

		static void Destroy(Activity activity)
		{
			if (!Stack.Contains(activity)) return;
			var wasTop = Top == activity;
			if (activity.State == Activity.States.Resumed) activity.PerformPause();
			if (activity.State == Activity.States.Paused || activity.State == Activity.States.Started) activity.PerformStop();
			activity.PerformDestroy();
			Stack.Remove(activity);
			foreach (var dialog in Dialogs.Where(d => d.Context == activity).ToList()) dialog.Dismiss();

			if (activity.ResultTo != null && Stack.Contains(activity.ResultTo))
				activity.ResultTo.PerformActivityResult(activity.RequestCodeForResult, activity.ResultCodeSet, activity.ResultDataSet);

			if (wasTop && Outside == null)
			{
				if (Top != null) MoveToResumed(Top);
				else { Outside = "home screen"; Events.Add("home screen"); }
			}
		}

		static void MoveToResumed(Activity activity)
		{
			if (activity.State == Activity.States.Stopped) { activity.PerformRestart(); activity.PerformStart(); }
			if (activity.State == Activity.States.Created) activity.PerformStart();
			if (activity.State == Activity.States.Started || activity.State == Activity.States.Paused) activity.PerformResume();
		}

		static void SendToBackground(string outside)
		{
			Outside = outside;
			var top = Top;
			if (top == null) return;
			if (top.State == Activity.States.Resumed) top.PerformPause();
			if (top.State == Activity.States.Paused) top.PerformStop();
		}

		static void BringToFront()
		{
			if (Top == null) return;
			Outside = null;
			MoveToResumed(Top);
		}

		/// <summary>The back key: a cancelable dialog closes, another app closes, or the activity handles it.</summary>
		public static void Back()
		{
			var dialog = Dialogs.LastOrDefault(d => d.Context == Top);
			if (Outside == null && dialog != null)
			{
				if (dialog.Cancelable) dialog.Cancel();
				return;
			}
			if (Outside != null)
			{
				if (Outside != "home screen" && Top != null) BringToFront();
				else if (Outside != "home screen") { Outside = "home screen"; Events.Add("home screen"); }
				return;
			}
			Top?.OnBackPressed();
		}

		public static void Touch(float x, float y)
		{
			if (Outside != null || Top == null) return;
			Top.OnTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Down, x, y));
			Top.OnTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Up, x, y));
		}

		#endregion

		#region Intents

		/// <summary>The app's activity whose intent filter takes a view intent: scheme, then hosts, and paths only
		/// where hosts are given (filters naming hosts win over those that do not).</summary>
		static Type Resolve(Intent intent)
		{
			if (intent.Action != Intent.ActionView || intent.Data == null) return null;
			var uri = intent.Data;
			return App.GetTypes()
				.Where(t => typeof(Activity).IsAssignableFrom(t))
				.SelectMany(t => t.GetCustomAttributes<IntentFilterAttribute>(false).Select(f => (Type: t, Filter: f)))
				.Where(c => c.Filter.Actions.Contains(Intent.ActionView) && Matches(c.Filter, uri))
				.OrderBy(c => Hosts(c.Filter).Any() ? 0 : 1)
				.Select(c => c.Type)
				.FirstOrDefault();
		}

		static string[] Hosts(IntentFilterAttribute filter) => filter.DataHosts ?? new string[0];

		static bool Matches(IntentFilterAttribute filter, Android.Net.Uri uri)
		{
			if (!(filter.DataSchemes ?? new string[0]).Contains(uri.Scheme, StringComparer.OrdinalIgnoreCase)) return false;
			var hosts = Hosts(filter);
			if (hosts.Length == 0) return true;
			if (!hosts.Contains(uri.Host, StringComparer.OrdinalIgnoreCase)) return false;
			var paths = (filter.DataPaths ?? new string[0]).Concat(new[] { filter.DataPath }).Where(p => p != null).ToArray();
			if (paths.Length == 0) return true;
			return paths.Contains(string.IsNullOrEmpty(uri.Path) ? "/" : uri.Path);
		}

		/// <summary>Another app opens a URL (a link tapped in a mail): the app if a filter takes it, else the browser.</summary>
		public static void Open(string url) =>
			StartActivity(Application.Context, new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)), -1);

		static void OpenOutside(Intent intent)
		{
			if (intent.Action == Intent.ActionChooser && intent.ExtrasMap.TryGetValue(Intent.ExtraIntent, out var target))
				intent = (Intent)target;

			if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome))
			{
				SendToBackground("home screen");
				Events.Add("home screen");
			}
			else if (intent.Action == Intent.ActionSend || intent.Data?.Scheme == "mailto")
			{
				var to = intent.ExtrasMap.TryGetValue(Intent.ExtraEmail, out var mails) ? (string[])mails : new[] { intent.Data?.ToString().Substring(7) };
				SendToBackground("mail app");
				Events.Add($"mail app: new mail to {string.Join(", ", to)}\nsubject: {intent.GetStringExtra(Intent.ExtraSubject)}\n{intent.GetStringExtra(Intent.ExtraText)}");
			}
			else if (intent.Action == Intent.ActionView && (intent.Data?.Scheme == "http" || intent.Data?.Scheme == "https"))
			{
				Browse(intent.Data.ToString());
			}
			else if (intent.Action == Intent.ActionView && intent.Data?.Scheme == "webcal")
			{
				SendToBackground("calendar app");
				Events.Add("calendar app: subscribe to " + intent.Data);
			}
			else
			{
				Events.Add($"no app takes {intent.Action} {intent.Data}");
			}
		}

		/// <summary>The browser: loopback http pages are fetched, redirects followed; a redirect to another
		/// scheme is handed back as a view intent (to the app when one of its filters takes it).</summary>
		static void Browse(string url)
		{
			SendToBackground("browser: " + url);
			var uri = new Uri(url);
			using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) })
			{
				for (int hop = 0; hop < 10 && uri.IsLoopback && uri.Scheme == "http"; hop++)
				{
					string line;
					try
					{
						using (var response = client.GetAsync(uri).ConfigureAwait(false).GetAwaiter().GetResult())
						{
							var location = response.Headers.Location;
							if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && location != null)
							{
								uri = location.IsAbsoluteUri ? location : new Uri(uri, location);
								if (uri.Scheme == "http" || uri.Scheme == "https") continue;
								Events.Add("browser: " + Cut(url) + " redirects to " + Cut(uri.OriginalString));
								Outside = null;
								StartActivity(Application.Context, new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString)), -1);
								return;
							}
							line = $"browser: {Cut(uri.ToString())} ({(int)response.StatusCode}) {Cut(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult())}";
						}
					}
					catch (HttpRequestException e)
					{
						line = $"browser: {Cut(uri.ToString())} cannot be reached ({e.Message})";
					}
					Outside = "browser: " + uri;
					Events.Add(line);
					return;
				}
				Outside = "browser: " + uri;
				Events.Add("browser: " + uri);
			}
		}

		static string Cut(string text) => text.Length > 160 ? text.Substring(0, 160) + "…" : text;

		#endregion

		#region Notifications

		internal static void Notify(int id, Notification notification)
		{
			notification.Id = id;
			Notifications.RemoveAll(n => n.Id == id);
			Notifications.Add(notification);
			Events.Add($"notification: {notification.Title}: {notification.Text}");
		}

		/// <summary>A tap on the newest notification in the shade.</summary>
		public static bool OpenNotification()
		{
			var notification = Notifications.LastOrDefault();
			if (notification == null) return false;
			if (notification.AutoCancel) Notifications.Remove(notification);
			notification.ContentIntent?.Send();
			return true;
		}

		#endregion
	}
}
