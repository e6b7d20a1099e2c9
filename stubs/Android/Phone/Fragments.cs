// Part of the phone: the fragment machinery shared by Android.App.Fragment and AndroidX.Fragment.App.Fragment
// (Mono.Android, AndroidX.Fragment). Added fragments follow their activity's lifecycle; transactions
// committed before the activity's OnCreate ends run right after it, later ones at once.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;

namespace Android.Phone
{
	public abstract class HostedFragment : Java.Lang.Object
	{
		internal enum States { New, Created, ViewCreated, Started, Resumed, Destroyed }

		internal States State = States.New;
		internal FragmentHost Host;
		internal int ContainerId;
		internal bool Detached;

		protected HostedFragment() { }

		/// <summary>
		/// Both arguments are ignored in this stub, unlike Mono.Android, where this constructor
		/// binds the managed object to the given Java reference.
		/// </summary>
		protected HostedFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

		internal Activity HostActivity => Host?.Activity;

		public string Tag { get; internal set; }
		public View View { get; private set; }
		/// <summary>
		/// Without a host this gives a NullReferenceException, whereas Android's Fragment throws
		/// IllegalStateException when it is not attached to a context.
		/// </summary>
		public Android.Content.Res.Resources Resources => HostActivity.Resources;
		public string GetString(int resId) => Resources.GetString(resId);

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }

		/// <summary>Moves the fragment up or down to the target state, one callback at a time.</summary>
		internal void MoveTo(States target)
		{
			var goal = target == States.Destroyed ? States.Created : target;
			while (State < goal)
			{
				switch (State)
				{
					case States.New:
						OnCreate(null);
						State = States.Created;
						break;
					case States.Created:
						var container = ContainerId == 0 ? null : HostActivity.FindViewById(ContainerId) as ViewGroup;
						View = OnCreateView(LayoutInflater.From(HostActivity), container, null);
						if (View != null && container != null) container.AddView(View);
						OnActivityCreated(null);
						State = States.ViewCreated;
						break;
					case States.ViewCreated: OnStart(); State = States.Started; break;
					case States.Started: OnResume(); State = States.Resumed; break;
				}
			}
			while (State > goal && State != States.Destroyed)
			{
				switch (State)
				{
					case States.Resumed: OnPause(); State = States.Started; break;
					case States.Started: OnStop(); State = States.ViewCreated; break;
					case States.ViewCreated:
						OnDestroyView();
						View?.Parent?.RemoveView(View);
						View = null;
						State = States.Created;
						break;
				}
			}
			if (target == States.Destroyed && State == States.Created)
			{
				OnDestroy();
			}
			if (target == States.Destroyed) State = States.Destroyed;
		}
	}

	/// <summary>One activity's fragments (the platform's or the support library's manager).</summary>
	internal class FragmentHost
	{
		readonly List<Action> _pending = new List<Action>();

		public FragmentHost(Activity activity) { Activity = activity; }

		public Activity Activity { get; private set; }
		public List<HostedFragment> Added { get; } = new List<HostedFragment>();

		HostedFragment.States Target
		{
			get
			{
				switch (Activity.State)
				{
					case Activity.States.New: return HostedFragment.States.New;
					case Activity.States.Created: return HostedFragment.States.ViewCreated;
					case Activity.States.Started: return HostedFragment.States.Started;
					case Activity.States.Resumed: return HostedFragment.States.Resumed;
					case Activity.States.Paused: return HostedFragment.States.Started;
					case Activity.States.Stopped: return HostedFragment.States.ViewCreated;
					default: return HostedFragment.States.Destroyed;
				}
			}
		}

		/// <summary>
		/// Once the activity is past New, the operations and the lifecycle moves run at once inside
		/// Commit, unlike Android, where commit schedules the transaction on the main thread and it
		/// runs later.
		/// </summary>
		public void Commit(IEnumerable<Action> operations)
		{
			_pending.AddRange(operations);
			if (Activity.State != Activity.States.New) ExecutePending();
		}

		public void ExecutePending()
		{
			var operations = _pending.ToList();
			_pending.Clear();
			operations.ForEach(o => o());
			MoveAll();
		}

		public void MoveAll()
		{
			var target = Target;
			foreach (var fragment in Added.ToList())
				fragment.MoveTo(fragment.Detached ? HostedFragment.States.Created : target);
		}

		public void Add(int containerId, HostedFragment fragment, string tag)
		{
			if (fragment.State == HostedFragment.States.Destroyed) fragment.State = HostedFragment.States.New;
			fragment.Host = this;
			fragment.ContainerId = containerId;
			fragment.Tag = tag;
			fragment.Detached = false;
			if (!Added.Contains(fragment)) Added.Add(fragment);
		}

		public void Remove(HostedFragment fragment)
		{
			fragment.MoveTo(HostedFragment.States.Destroyed);
			Added.Remove(fragment);
		}

		public void Detach(HostedFragment fragment) { fragment.Detached = true; fragment.MoveTo(HostedFragment.States.Created); }

		public void Attach(HostedFragment fragment) => fragment.Detached = false;
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { }
}
