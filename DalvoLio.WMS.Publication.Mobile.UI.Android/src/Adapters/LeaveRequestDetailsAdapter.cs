/*
 * Binds a LeaveViewModel's leave-request details to a list, one row per request. Each row shows
 * the remarks, the formatted duration, a coloured state label and a warning icon when manager
 * remarks exist. PositionToEdit, set from outside, puts one row into edit mode if that request is
 * mutatable: the row turns light grey, the state label hides and a delete button appears. Pressing
 * delete takes the request at PositionToEdit, clears it and passes the request to the callback
 * given to the constructor. Count and items are read from the view model on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;

using AndroidX.Fragment.App;

using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class LeaveRequestDetailsAdapter : BaseAdapter<LeaveRequestDetail>
    {
        private readonly Activity _context;
        private readonly LeaveViewModel _viewModel;
        private readonly Action<LeaveRequestDetail> _delete;
        /// <summary>
        /// Loaded once in the constructor. A state missing here makes the lookup in SetEditMode
        /// throw.
        /// </summary>
        private readonly Dictionary<RequestState, string> _localizedStates;

        /// <summary>
        /// Null means no row is in edit mode. Setting it only changes what the next GetView calls
        /// draw; it does not redraw rows by itself.
        /// </summary>
        public int? PositionToEdit { get; set; }

        public LeaveRequestDetailsAdapter(FragmentActivity context, LeaveViewModel viewModel, Action<LeaveRequestDetail> delete)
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
            _localizedStates = LocalizationHelper.GetLocalizedStrings<RequestState>(_context);
        }

        public override int Count
        {
            get { return _viewModel.LeaveRequestDetails.Count;
            }
        }

        public override LeaveRequestDetail this[int position]
        {
            get { return _viewModel.LeaveRequestDetails.ElementAt(position); }
        }

        public override long GetItemId(int position)
        {
            // Every row reports id 0.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LeaveRequestDetail leaveRequestDetail = this[position];
            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            View view = convertView ?? inflater.Inflate(Resource.Layout.list_item_details_leave_request, null);

            TextView description = view.FindViewById<TextView>(Resource.Id.textview_details_leave_request_description);
            TextView duration = view.FindViewById<TextView>(Resource.Id.textview_details_leave_request_duration);
            TextView text = view.FindViewById<TextView>(Resource.Id.textview_details_leave_request_state);
            ImageButton delete = view.FindViewById<ImageButton>(Resource.Id.imagebutton_details_leave_request_delete);
            ImageView warning = view.FindViewById<ImageView>(Resource.Id.imageview_details_leave_request_warning);

            // Rows without employee remarks show a placeholder in dark grey. Both branches set the
            // colour because convertView may be a recycled row.
            if (leaveRequestDetail.HasEmployeeRemarks)
            {
                description.Text = leaveRequestDetail.EmployeeRemarks;
                description.SetTextColor(Color.Black);
            }
            else
            {
                description.Text = _context.Resources.GetString(Resource.String.body_edit_schedule_no_remark);
                description.SetTextColor(Color.DarkGray);
            }

            duration.Text = leaveRequestDetail.FormattedDuration;

            SetEditMode(view, position, leaveRequestDetail, text, delete);
            warning.Visibility = leaveRequestDetail.HasManagerRemarks ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }

        private void SetEditMode(View view, int position, LeaveRequestDetail leaveRequestDetail, TextView requestStateTextView, ImageButton deleteButton)
        {
            // A null PositionToEdit never equals a position, so in that case no row is in edit
            // mode. A selected request that isn't mutatable is drawn normally.
            bool editMode = (position == PositionToEdit) && leaveRequestDetail.IsMutatable;

            // Non-edit rows are reset to transparent so a recycled view doesn't keep the grey of
            // an earlier edit row.
            view.SetBackgroundColor(editMode ? Color.LightGray : Color.Transparent);

            if (requestStateTextView != null)
            {
                // The state label's background has to be a GradientDrawable, otherwise this cast
                // throws. It is made mutable first, so each row keeps its own state colour.
                var shape = (GradientDrawable) requestStateTextView.Background.Mutate();

                requestStateTextView.Text = _localizedStates[leaveRequestDetail.State];
                shape.SetColor(ColorHelper.LeaveRequestColor(leaveRequestDetail.State));

                requestStateTextView.Visibility = editMode ? ViewStates.Gone : ViewStates.Visible;
            }

            if (deleteButton != null)
            {
                if (editMode)
                {
                    deleteButton.Visibility = ViewStates.Visible;
                    // Removing the handler before adding it keeps a single subscription on a
                    // recycled button that passes through edit mode several times, so one click
                    // deletes once.
                    deleteButton.Click -= DeleteLeaveRequest;
                    deleteButton.Click += DeleteLeaveRequest;

                    // This cast also requires a GradientDrawable background. It recolours the
                    // button's drawable directly, without Mutate.
                    var shape = (GradientDrawable) deleteButton.Background;

                    shape.SetColor(ColorHelper.SelectedPendingColor);
                }
                else
                {
                    deleteButton.Visibility = ViewStates.Gone;
                }
            }
        }

        private void DeleteLeaveRequest(object sender, EventArgs eventArgs)
        {
            if (PositionToEdit.HasValue)
            {
                // The request is read by PositionToEdit rather than from the clicked row.
                // PositionToEdit is cleared before the callback runs, so the next draw shows no
                // row in edit mode.
                LeaveRequestDetail leaveRequestDetail = _viewModel.LeaveRequestDetails[PositionToEdit.Value];

                PositionToEdit = null;

                _delete(leaveRequestDetail);
            }
        }
    }
}
