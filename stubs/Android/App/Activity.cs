// Stands in for Android.App.Activity (Mono.Android): the lifecycle callbacks, which the phone (Android.Phone.Os)
// calls in Android's order, content views, starting activities, results and finishing.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	public class Activity : Context
	{
		internal enum States { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

		internal States State = States.New;
		internal Activity ResultTo;
		internal int RequestCodeForResult = -1;
		internal Result ResultCodeSet = Result.Canceled;
		internal Intent ResultDataSet;
		internal readonly FrameLayout Content;
		FragmentManager _fragmentManager;

		public Activity()
		{
			Content = new FrameLayout(this) { Id = Android.Phone.Layouts.ContentId };
		}

		public Intent Intent { get; set; }
		public bool IsFinishing { get; internal set; }
		public ScreenOrientation RequestedOrientation { get; set; }
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public FragmentManager FragmentManager => _fragmentManager ??= new FragmentManager(Fragments);
		internal Android.Phone.FragmentHost Fragments => _fragments ??= new Android.Phone.FragmentHost(this);
		Android.Phone.FragmentHost _fragments;
		internal Android.Phone.FragmentHost SupportFragments;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnBackPressed() => Finish();
		public virtual bool OnTouchEvent(MotionEvent e) => false;

		/// <summary>
		/// OnCreate always gets a null bundle in this stub, unlike Android, which passes the saved
		/// state when an activity is recreated.
		/// </summary>
		internal void PerformCreate() { OnCreate(null); State = States.Created; ForFragments(f => f.ExecutePending()); }
		internal void PerformStart() { OnStart(); State = States.Started; ForFragments(f => f.MoveAll()); }
		internal void PerformRestart() => OnRestart();
		internal void PerformResume() { OnResume(); State = States.Resumed; ForFragments(f => f.MoveAll()); }
		internal void PerformPause() { State = States.Paused; ForFragments(f => f.MoveAll()); OnPause(); }
		internal void PerformStop() { State = States.Stopped; ForFragments(f => f.MoveAll()); OnStop(); }
		internal void PerformDestroy() { State = States.Destroyed; ForFragments(f => f.MoveAll()); OnDestroy(); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

		void ForFragments(Action<Android.Phone.FragmentHost> action)
		{
			if (_fragments != null) action(_fragments);
			if (SupportFragments != null) action(SupportFragments);
		}

		public void SetContentView(int layoutResId)
		{
			Content.RemoveAllViews();
			Content.AddView(Android.Phone.Layouts.Inflate(this, layoutResId));
		}

		public T FindViewById<T>(int id) where T : View => (T)Content.FindViewById(id);

		public View FindViewById(int id) => Content.FindViewById(id);

		public void StartActivityForResult(Intent intent, int requestCode) => Android.Phone.Os.StartActivity(this, intent, requestCode);

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCodeSet = resultCode;
			ResultDataSet = data == null ? null : new Intent(data);
		}

		public virtual void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			Android.Phone.Os.Finish(this);
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }

	public enum LaunchMode { SingleTop = 1 }
}
