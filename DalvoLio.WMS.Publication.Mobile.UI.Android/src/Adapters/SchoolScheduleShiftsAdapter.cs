/*
 * Lists school-schedule days from the view model's shifts grouped by day. Each row holds the
 * localized day name and a container with one cell per shift. The constructor used fixes the mode:
 * the editing one stores a delete callback and allows DayIndexToEdit and clickable rows, while the
 * overview one is read-only. When DayIndexToEdit matches a row, that row gets expanded cells whose
 * delete buttons call the callback, and the index is then cleared, so edit mode lasts one draw.
 * PrepareShiftItems reuses, trims or rebuilds the cells before GetView fills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;

using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

using Object = Java.Lang.Object;
using Resource = DalvoLio.WMS.Publication.Mobile.UI.Android.Resource;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class SchoolScheduleShiftsAdapter : BaseAdapter<IList<Shift>>
    {
        private readonly SchoolScheduleModel _viewModel;
        private readonly Context _context;
        private readonly Action<Shift> _delete;
        private readonly bool _isEditable;

        private int? _dayIndexToEdit;
        /// <summary>
        /// Day names used for each row's header, keyed by the grouping's DayOfWeek.
        /// </summary>
        private IDictionary<DayOfWeek, string> _translatedTypes;

        public int? DayIndexToEdit
        {
            get { return _dayIndexToEdit; }
            // The read-only adapter rejects any assignment, so for it the getter always returns
            // null.
            set
            {
                if (_isEditable)
                {
                    _dayIndexToEdit = value;
                }
                else
                {
                    throw new NotSupportedException("Only allowed for mutable list");
                }
            }
        }

        /// <summary>
        /// Constructor for editing periods
        /// </summary>
        public SchoolScheduleShiftsAdapter(Context context, SchoolScheduleModel viewModel, Action<Shift> delete)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            if (delete == null)
                throw new ArgumentNullException(nameof(delete));

            _context = context;
            _viewModel = viewModel;
            _delete = delete;
            _isEditable = true;

            InitializeDayOfWeekTypes();
        }

        /// <summary>
        /// Constructor for not editing Periods
        /// </summary>
        public SchoolScheduleShiftsAdapter(Activities.SchoolSchedule.SchoolScheduleOverviewActivity context, OverviewViewModel viewModel)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            _context = context;
            _viewModel = viewModel;
            _isEditable = false;

            InitializeDayOfWeekTypes();
        }

        public override int Count
        {
            get { return _viewModel.SchoolShiftsByDay.Count; }   
        }

        public override bool IsEnabled(int position)
        {
            // Only the editing adapter makes its rows clickable.
            return _isEditable;
        }

        public override IList<Shift> this[int position]
        {
            // Builds a new list copy on each access. ElementAt walks the groupings up to the
            // position.
            get { return _viewModel.SchoolShiftsByDay.ElementAt(position).ToList(); }
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var layoutInflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            View view = convertView ?? layoutInflater.Inflate(Resource.Layout.list_item_school_schedule_day, null);
            var grouping = _viewModel.SchoolShiftsByDay.ElementAt(position);
            var day = grouping.Key;
            var schoolShifts = grouping.ToList();

            view.FindViewById<TextView>(Resource.Id.textview_day).Text = _translatedTypes[day];

            LinearLayout container = view.FindViewById<LinearLayout>(Resource.Id.linearlayout_school_schedule_details_container);

            var requiredShiftCellsCount = schoolShifts.Count;
            // A null DayIndexToEdit never equals a position.
            bool editMode = position == DayIndexToEdit;

            PrepareShiftItems(requiredShiftCellsCount, container, layoutInflater, editMode);

            for (int i = 0; i < requiredShiftCellsCount; i++)
            {
                var shift = schoolShifts[i];
                View inflatedView = container.GetChildAt(i);
                TextView shiftTextView = inflatedView.FindViewById<TextView>(Resource.Id.textview_shift);

                if (editMode)
                {
                    ImageButton deleteShiftButton = inflatedView.FindViewById<ImageButton>(Resource.Id.imagebutton_school_schedule_delete);

                    // A new handler is added on each edit-mode draw. The cells were freshly
                    // inflated by PrepareShiftItems, which clears all cells in edit mode, so each
                    // button carries one handler. The lambda captures this iteration's shift.
                    deleteShiftButton.Click += (sender, args) => _delete(shift);
                }

                shiftTextView.Text = shift.GetDisplayText();
            }

            if (editMode)
            {
                // Cleared after the draw, so the next refresh shows plain cells. This is reached
                // only when an index was set, which means the adapter is editable and the setter
                // won't throw.
                DayIndexToEdit = null;
            }

            return view;
        }

        private void PrepareShiftItems(int requiredShiftCellsCount, ViewGroup container, LayoutInflater inflater, bool editMode)
        {
            // Starts from the cells left in the recycled row.
            int presentShiftCellsCount = container.ChildCount;

            // Existing cells are discarded in edit mode, and when they are edit cells in read-only
            // mode; otherwise they are only trimmed or topped up.
            if (presentShiftCellsCount > 0 && ToDeleteAllSubviews(container, editMode))
            {
                presentShiftCellsCount = 0;

                container.RemoveAllViews();
            }

            // The cell count already matches, so the existing cells are kept and only their text
            // is replaced.
            if (presentShiftCellsCount == requiredShiftCellsCount)
            {
                return;
            }

            // Example: 1 present and 3 required inflates two cells; 4 present and 2 required
            // removes two from the front.
            bool shouldMakeChildren = presentShiftCellsCount < requiredShiftCellsCount;
            // Edit mode uses the expanded cell layout. This layout only matters when cells are
            // added.
            int resource = editMode 
                ? Resource.Layout.expanded_list_item_details_school_schedule_day 
                : Resource.Layout.list_item_details_school_schedule_day;

            // Adds or removes one cell per pass until the count equals the shifts for this day.
            while (container.ChildCount != requiredShiftCellsCount)
            {
                if (shouldMakeChildren)
                {
                    View view = inflater.Inflate(resource, null);

                    container.AddView(view);
                }
                else
                {
                    container.RemoveViewAt(0);
                }
            }
        }

        private bool ToDeleteAllSubviews(ViewGroup container, bool editMode)
        {
            // The caller checks that the container has children, so child 0 exists. Only that
            // first cell is inspected.
            View childView = container.GetChildAt(0);

            if (editMode)
            {
                return true;
            }
            else if (childView.Id == Resource.Id.textview_edit_school_schedule_details_shift)
            {
                return true;
            }

            return false;
        }

        private void InitializeDayOfWeekTypes()
        {
            // Must run after _context is set, as both constructors do.
            _translatedTypes = LocalizationHelper.GetLocalizedStrings<DayOfWeek>(_context);
        }
    }
}
