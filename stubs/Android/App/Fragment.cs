// Stands in for the platform fragments of Android.App (Mono.Android): Fragment, DialogFragment,
// FragmentManager and FragmentTransaction.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Phone;

namespace Android.App
{
	public class Fragment : HostedFragment
	{
		public Fragment() { }

		public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Activity Activity => HostActivity;

		public FragmentManager FragmentManager => HostActivity?.FragmentManager;
	}

	public class DialogFragment : Fragment
	{
		public Dialog Dialog { get; private set; }

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

		public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			Dialog = OnCreateDialog(savedInstanceState);
			Dialog.DismissEvent += (s, e) => { if (Host != null && State != States.Destroyed) Host.Remove(this); };
		}

		public override void OnStart() { if (Dialog != null && !Dialog.IsShowing) Dialog.Show(); }

		public override void OnStop() => Dialog?.Hide();
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentHost _host;

		internal FragmentManager(FragmentHost host) { _host = host; }

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(_host);

	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentHost _host;
		readonly List<Action> _operations = new List<Action>();

		internal FragmentTransaction(FragmentHost host) { _host = host; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { _operations.Add(() => _host.Add(containerViewId, fragment, tag)); return this; }
		public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
		/// <summary>
		/// Always returns 0, where Android returns a back stack entry id, or a negative number when
		/// the transaction was not added to the back stack.
		/// </summary>
		public int Commit() { _host.Commit(_operations); return 0; }
	}
}
