// Stands in for the adapter widgets of Android.Widget (Mono.Android): BaseAdapter, ArrayAdapter,
// BaseExpandableListAdapter, ListView, ExpandableListView, Spinner and their events. A list realises
// its rows from the adapter (once per data change); a spinner selects position 0 when its adapter
// first has items and reports each change of position, both posted to the UI thread as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter { int Count { get; } }

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		internal event Action DataChanged;

		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
		public virtual bool IsEnabled(int position) => true;
		public void NotifyDataSetChanged() => DataChanged?.Invoke();
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly Context _context;
		readonly int _resource;
		readonly List<T> _objects;

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
		{
			_context = context;
			_resource = textViewResourceId;
			_objects = objects.ToList();
		}

		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects) { }

		public override int Count => _objects.Count;
		public override T this[int position] => _objects[position];
		public override long GetItemId(int position) => position;

		/// <summary>Inflates the item layout and puts the item's text in its TextView.</summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
			// When the item layout is not itself a TextView, the first TextView inside it gets the
			// text, unlike Android, whose ArrayAdapter with only a layout resource throws
			// IllegalStateException.
			var text = view as TextView ?? Android.Phone.Layouts.Descendants(view).OfType<TextView>().FirstOrDefault();
			if (text != null) text.Text = _objects[position]?.ToString();
			return view;
		}
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object
	{
		public abstract int GroupCount { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);
		public abstract bool HasStableIds { get; }
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		/// <summary>The row views, realised from the adapter.</summary>
		public abstract IReadOnlyList<View> Rows { get; }

		/// <summary>The device shows every row, so the list never scrolls.</summary>
		public int FirstVisiblePosition => 0;

		/// <summary>A tap on a row (false when the row is not there or not enabled).</summary>
		public virtual bool PerformItemClick(int position)
		{
			if (position < 0 || position >= Rows.Count || ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(position));
			return true;
		}

		public bool PerformItemLongClick(int position)
		{
			if (position < 0 || position >= Rows.Count || ItemLongClick == null) return false;
			ItemLongClick(this, new ItemLongClickEventArgs(position));
			return true;
		}

		protected void RaiseItemSelected(int position) =>
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }

			public int Position { get; private set; }
		}

		public class ItemLongClickEventArgs : EventArgs
		{
			public ItemLongClickEventArgs(int position) { Position = position; }

			public int Position { get; private set; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(int position) { Position = position; }

			public int Position { get; private set; }
		}
	}

	public class ListView : AdapterView
	{
		BaseAdapter _adapter;
		List<View> _rows;
		readonly List<View> _footers = new List<View>();

		public ListView(Context context) : base(context) { }

		public int DividerHeight { get; set; } = 1;

		public virtual IListAdapter Adapter
		{
			get => _adapter;
			set
			{
				if (_adapter != null) _adapter.DataChanged -= Invalidate;
				// An adapter that is not a BaseAdapter throws InvalidCastException here, unlike
				// Android, whose ListView takes any ListAdapter.
				_adapter = (BaseAdapter)value;
				if (_adapter != null) _adapter.DataChanged += Invalidate;
				Invalidate();
			}
		}

		/// <summary>
		/// Footers are kept apart from Rows and take no row position, unlike Android, where a
		/// footer is a list item after the adapter's items.
		/// </summary>
		public void AddFooterView(View view) => _footers.Add(view);

		public IReadOnlyList<View> Footers => _footers;

		protected void Invalidate() => _rows = null;

		public override IReadOnlyList<View> Rows => _rows ??= Realise();

		/// <summary>
		/// Builds a view for every item, always with a null convertView, unlike Android, which
		/// makes only the rows on screen and recycles them.
		/// </summary>
		protected virtual List<View> Realise() =>
			_adapter == null ? new List<View>() : Enumerable.Range(0, _adapter.Count).Select(i => _adapter.GetView(i, null, this)).ToList();

		public override bool PerformItemClick(int position) =>
			_adapter != null && position < _adapter.Count && _adapter.IsEnabled(position) && base.PerformItemClick(position);
	}

	public class ExpandableListView : ListView
	{
		BaseExpandableListAdapter _adapter;
		readonly HashSet<int> _expanded = new HashSet<int>();
		List<int> _rowGroups = new List<int>();

		public ExpandableListView(Context context) : base(context) { }

		public event EventHandler<GroupExpandEventArgs> GroupExpand;

		public void SetAdapter(BaseExpandableListAdapter adapter)
		{
			_adapter = adapter;
			Invalidate();
		}

		/// <summary>The group rows, each expanded group followed by its children.</summary>
		protected override List<View> Realise()
		{
			var rows = new List<View>();
			_rowGroups = new List<int>();
			for (int group = 0; _adapter != null && group < _adapter.GroupCount; group++)
			{
				rows.Add(_adapter.GetGroupView(group, _expanded.Contains(group), null, this));
				_rowGroups.Add(group);
				if (!_expanded.Contains(group)) continue;
				var count = _adapter.GetChildrenCount(group);
				for (int child = 0; child < count; child++)
				{
					rows.Add(_adapter.GetChildView(group, child, child == count - 1, null, this));
					_rowGroups.Add(-1);
				}
			}
			return rows;
		}

		public new View GetChildAt(int index) => index >= 0 && index < Rows.Count ? Rows[index] : null;

		bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

		bool ExpandGroup(int groupPosition)
		{
			if (!_expanded.Add(groupPosition)) return false;
			Invalidate();
			GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
			return true;
		}

		public bool CollapseGroup(int groupPosition)
		{
			if (!_expanded.Remove(groupPosition)) return false;
			Invalidate();
			return true;
		}

		/// <summary>A tap on a group row expands or collapses the group.</summary>
		public bool PerformGroupClick(int groupPosition)
		{
			if (_adapter == null || groupPosition < 0 || groupPosition >= _adapter.GroupCount) return false;
			return IsGroupExpanded(groupPosition) ? CollapseGroup(groupPosition) : ExpandGroup(groupPosition);
		}

		public class GroupExpandEventArgs : EventArgs
		{
			public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }

			public int GroupPosition { get; private set; }
		}
	}

	public class Spinner : AdapterView
	{
		BaseAdapter _adapter;
		List<View> _rows;
		int _selected = -1;

		public Spinner(Context context) : base(context) { }

		public ISpinnerAdapter Adapter
		{
			get => _adapter;
			set
			{
				if (_adapter != null) _adapter.DataChanged -= DataChanged;
				_adapter = (BaseAdapter)value;
				if (_adapter != null) _adapter.DataChanged += DataChanged;
				DataChanged();
			}
		}

		public int SelectedItemPosition => _selected;

		/// <summary>
		/// The drop-down rows come from GetView, unlike Android, whose Spinner builds them with
		/// GetDropDownView.
		/// </summary>
		public override IReadOnlyList<View> Rows => _rows ??= _adapter == null
			? new List<View>()
			: Enumerable.Range(0, _adapter.Count).Select(i => _adapter.GetView(i, null, this)).ToList();

		void DataChanged()
		{
			_rows = null;
			var count = _adapter?.Count ?? 0;
			if (count == 0) _selected = -1;
			else if (_selected == -1 || _selected >= count) SetSelection(0);
		}

		public void SetSelection(int position)
		{
			if (position == _selected) return;
			_selected = position;
			Android.Phone.UiThread.Instance.Post(_ => RaiseItemSelected(position), null);
		}

		/// <summary>The user picks a position from the drop-down.</summary>
		public override bool PerformItemClick(int position)
		{
			if (position < 0 || position >= (_adapter?.Count ?? 0)) return false;
			SetSelection(position);
			return true;
		}
	}
}
