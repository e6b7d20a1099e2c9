// Stands in for Android.Views (Mono.Android): View, ViewGroup, LayoutInflater, MotionEvent. A view keeps
// what the app sets (id, visibility, enabled, background, children) so the device can show and tap it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public class View : Java.Lang.Object
	{
		bool? _clickable;
		EventHandler _click;

		public View(Context context) { Context = context; }

		public Context Context { get; private set; }
		public Android.Content.Res.Resources Resources => Context.Resources;
		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public float Alpha { get; set; } = 1f;
		public ViewGroup Parent { get; internal set; }
		public Drawable Background { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -2);
		/// <summary>
		/// Height comes from the layout parameters here, so -1 and -2 give 0, unlike Android, which
		/// gives the height from the last layout pass.
		/// </summary>
		public int Height => LayoutParameters?.Height > 0 ? LayoutParameters.Height : 0;
		public int MeasuredHeight { get; private set; }
		/// <summary>The layout element this view was inflated from (its kind on the screen).</summary>
		public string Kind { get; internal set; }

		public bool Clickable
		{
			get => _clickable ?? DefaultClickable;
			set => _clickable = value;
		}

		protected virtual bool DefaultClickable => false;

		public event EventHandler Click
		{
			add { _click += value; _clickable = true; }
			remove { _click -= value; }
		}

		public bool PerformClick()
		{
			if (_click == null) return false;
			_click(this, EventArgs.Empty);
			return true;
		}

		public void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);
		/// <summary>
		/// Every call sets MeasuredHeight to a fixed 100 and ignores both specs, unlike Android,
		/// which measures the view's content.
		/// </summary>
		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => MeasuredHeight = 100;
		public void RequestLayout() { }

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

	}

	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public int ChildCount => _children.Count;
		public IReadOnlyList<View> Children => _children;
		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public virtual void AddView(View child)
		{
			// A child that already has a parent is moved here, unlike Android, which throws
			// IllegalStateException.
			child.Parent?.RemoveView(child);
			_children.Add(child);
			child.Parent = this;
		}

		public void RemoveView(View child) { if (_children.Remove(child)) child.Parent = null; }
		public void RemoveViewAt(int index) => RemoveView(_children[index]);
		public void RemoveAllViews() { foreach (var child in _children.ToArray()) RemoveView(child); }

		internal override View FindViewTraversal(int id)
		{
			if (Id == id) return this;
			foreach (var child in _children)
			{
				var found = child.FindViewTraversal(id);
				if (found != null) return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public LayoutParams(int width, int height) { Height = height; }

			public int Height { get; set; }
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context _context;

		LayoutInflater(Context context) { _context = context; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Android.Phone.Layouts.Inflate(_context, resource);
			if (root != null && attachToRoot) { root.AddView(view); return root; }
			return view;
		}
	}

	public enum MotionEventActions { Down = 0, Up = 1 }

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action, float x, float y) { Action = action; RawX = x; RawY = y; }

		public MotionEventActions Action { get; private set; }
		public float RawX { get; private set; }
		public float RawY { get; private set; }
	}
}
