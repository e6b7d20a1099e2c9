// Stands in for AndroidX (AppCompat, Fragment, Core): AppCompatActivity, FragmentActivity with its support
// FragmentManager, the support Fragment and FragmentTabHost (one fragment per tab, created when its
// tab is first shown, detached when another tab is), ContextCompat.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Phone;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager _supportFragmentManager;

		public FragmentManager SupportFragmentManager =>
			_supportFragmentManager ??= new FragmentManager(SupportFragments ??= new FragmentHost(this));
	}

	public class Fragment : HostedFragment
	{
		public FragmentActivity Activity => (FragmentActivity)HostActivity;
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentHost Host;

		internal FragmentManager(FragmentHost host) { Host = host; }

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);

	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentHost _host;
		readonly List<Action> _operations = new List<Action>();

		internal FragmentTransaction(FragmentHost host) { _host = host; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { _operations.Add(() => _host.Add(containerViewId, fragment, tag)); return this; }
		public FragmentTransaction Detach(Fragment fragment) { _operations.Add(() => _host.Detach(fragment)); return this; }
		public FragmentTransaction Attach(Fragment fragment) { _operations.Add(() => _host.Attach(fragment)); return this; }
		/// <summary>
		/// Always returns 0, where AndroidX returns the back stack entry id, or a negative number
		/// when the transaction was not added to the back stack.
		/// </summary>
		public int Commit() { _host.Commit(_operations); return 0; }
	}

	public class FragmentTabHost : TabHost
	{
		FragmentManager _manager;
		int _containerId;
		readonly List<Java.Lang.Class> _classes = new List<Java.Lang.Class>();
		readonly List<Fragment> _fragments = new List<Fragment>();

		public FragmentTabHost(Context context) : base(context) { }

		public void Setup(Context context, FragmentManager manager, int containerId)
		{
			_manager = manager;
			_containerId = containerId;
		}

		/// <summary>
		/// The args bundle is ignored in this stub, unlike AndroidX, which passes it to the
		/// fragment as its arguments when creating it.
		/// </summary>
		public void AddTab(TabSpec tabSpec, Java.Lang.Class fragmentClass, Android.OS.Bundle args)
		{
			_classes.Add(fragmentClass);
			_fragments.Add(null);
			AddTab(tabSpec);
		}

		protected override void OnTabChanged(int previous, int current)
		{
			var transaction = _manager.BeginTransaction();
			if (previous >= 0 && _fragments[previous] != null) transaction.Detach(_fragments[previous]);
			if (_fragments[current] == null)
			{
				_fragments[current] = (Fragment)Activator.CreateInstance(_classes[current].Type);
				transaction.Add(_containerId, _fragments[current], Tabs[current].Tag);
			}
			else
			{
				transaction.Attach(_fragments[current]);
			}
			transaction.Commit();
		}
	}
}

namespace AndroidX.AppCompat.App
{
	public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity { }
}

namespace AndroidX.AppCompat.Widget
{
	public class SwitchCompat : CompoundButton { public SwitchCompat(Context context) : base(context) { } }
}

namespace AndroidX.Core.Widget
{
	public class NestedScrollView : FrameLayout { public NestedScrollView(Context context) : base(context) { } }
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);

		public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
	}
}

namespace Google.Android.Material.FloatingActionButton
{
	public class FloatingActionButton : ImageButton { public FloatingActionButton(Context context) : base(context) { } }
}

namespace Android.Widget
{
	public class TabWidget : LinearLayout
	{
		public TabWidget(Context context) : base(context) { }

		public View GetChildTabViewAt(int index) => GetChildAt(index);
	}

	/// <summary>Stands in for Android.Widget.TabHost: tabs with indicator views; the first tab added is current.</summary>
	public class TabHost : FrameLayout
	{
		int _current = -1;

		public TabHost(Context context) : base(context) { TabWidget = new TabWidget(context); }

		public TabWidget TabWidget { get; private set; }
		public List<TabSpec> Tabs { get; } = new List<TabSpec>();
		public int CurrentTab { get => _current; set => SetCurrentTab(value); }

		public TabSpec NewTabSpec(string tag) => new TabSpec(tag);

		public void AddTab(TabSpec tabSpec)
		{
			Tabs.Add(tabSpec);
			// A tab spec without an indicator gets a TextView showing its tag in this stub, unlike
			// Android, which throws when a tab has no indicator.
			TabWidget.AddView(tabSpec.Indicator ?? new TextView(Context) { Text = tabSpec.Tag });
			if (_current == -1) SetCurrentTab(0);
		}

		public void SetCurrentTab(int index)
		{
			if (index < 0 || index >= Tabs.Count || index == _current) return;
			var previous = _current;
			_current = index;
			OnTabChanged(previous, index);
		}

		public void SetCurrentTabByTag(string tag) => SetCurrentTab(Tabs.FindIndex(t => t.Tag == tag));

		protected virtual void OnTabChanged(int previous, int current) { }

		public class TabSpec : Java.Lang.Object
		{
			internal TabSpec(string tag) { Tag = tag; }

			public string Tag { get; private set; }
			internal View Indicator { get; private set; }

			public TabSpec SetIndicator(View view) { Indicator = view; return this; }
		}
	}
}

namespace AndroidX.Core.App
{
	/// <summary>Stands in for NotificationCompat.Builder: builds the platform notification.</summary>
	public class NotificationCompat
	{
		public class Builder : Android.App.Notification.Builder
		{
			public Builder(Context context, string channelId) : base(context, channelId) { }
		}
	}

	public class NotificationManagerCompat : Java.Lang.Object
	{
		readonly Context _context;

		NotificationManagerCompat(Context context) { _context = context; }

		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

		public void Notify(int id, Android.App.Notification notification) => Android.App.NotificationManager.FromContext(_context).Notify(id, notification);
	}
}
