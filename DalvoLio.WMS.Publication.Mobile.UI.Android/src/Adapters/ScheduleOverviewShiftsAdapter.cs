/*
 * List adapter that draws the schedule overview rows from the view model's Shifts. GetView picks a
 * layout by the shift's runtime type: eligible replacement shifts use the exchange layout with the
 * requester's name and accept or decline buttons, and other shifts use the plain row. Replacement
 * shifts may also get a coloured state label, and requested shifts with a rejection reason show an
 * info icon. Whether a row shows the day header, the pause total or the day separator comes from
 * view model queries about the shift's place within its day. Accept and decline set the response
 * on the shift and hand it to the callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class ScheduleOverviewShiftsAdapter : BaseAdapter<Shift>
    {
        private readonly Activity _context;
        private readonly ScheduleOverviewViewModel _viewModel;
        private readonly Action<EligibleReplacementShift> _handleReplacementResponse;
        /// <summary>
        /// The map is filled once in the constructor. Lookups use the indexer, so a state with no
        /// entry throws KeyNotFoundException when its row is drawn.
        /// </summary>
        private readonly Dictionary<ReplacementRequestState, string> _localizedStates;

        public ScheduleOverviewShiftsAdapter(Activity context, ScheduleOverviewViewModel viewModel, Action<EligibleReplacementShift> handleReplacementResponse)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (handleReplacementResponse == null)
            {
                throw new ArgumentNullException(nameof(handleReplacementResponse));
            }

            _context = context;
            _viewModel = viewModel;
            _handleReplacementResponse = handleReplacementResponse;
            _localizedStates = LocalizationHelper.GetLocalizedStrings<ReplacementRequestState>(context);
        }

        public int? PositionToEdit { get; set; }

        public override int Count => _viewModel.Shifts.Count;

        /// <summary>
        /// ElementAt indexes directly when Shifts is a list and otherwise walks the sequence up to
        /// the position.
        /// </summary>
        public override Shift this[int position] => _viewModel.Shifts.ElementAt(position);

        public override long GetItemId(int position)
        {
            // Every row reports id 0; nothing in this adapter tells rows apart by id.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var shift = this[position];
            var shiftDate = shift.StartTime.Date;

            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            var layoutId = Resource.Layout.ScheduleOverviewItem;
            var eligibleShift = shift as EligibleReplacementShift;
            var requestedShift = shift as RequestedReplacementShift;
            string localizedString = null;
            ReplacementRequestState replacementState = default(ReplacementRequestState);
            // An eligible shift gets a state label only after it has been responded to. A
            // requested shift always gets one, and its state replaces any value set here.
            if (eligibleShift != null)
            {
                replacementState = eligibleShift.RequestState;
                if (eligibleShift.HasResponded)
                {
                    localizedString = _localizedStates[replacementState];
                }

                layoutId = Resource.Layout.ScheduleOverviewItemExchange;
            }

            if (requestedShift != null)
            {
                replacementState = requestedShift.RequestState;
                localizedString = _localizedStates[replacementState];
            }

            // convertView is reused only when its view Id equals the chosen layout resource id;
            // otherwise a new row is inflated with no parent.
            View view = convertView != null && convertView.Id == layoutId ? convertView : inflater.Inflate(layoutId, null);

            SetGeneralShiftProperties(view, shift, shiftDate);
            if (eligibleShift != null)
            {
                HandleEligibleShift(view, eligibleShift);
            }

            // These two run for every row, so they also hide the label and the info icon on rows
            // that do not need them.
            HandleReplacementState(view, localizedString, replacementState);
            HandleInfoImage(view, requestedShift);

            return view;
        }

        private static void HandleInfoImage(View view, RequestedReplacementShift requestedShift)
        {
            // FindViewById returns null when the inflated layout has no info view, and then the
            // row is left as it is.
            var infoImage = view.FindViewById<ImageView>(Resource.Id.info);
            if (infoImage != null)
            {
                infoImage.Visibility = ViewStates.Gone;
                // The comparison with true treats both a null shift and a missing rejection reason
                // as "no icon".
                if (requestedShift?.HasRejectionReason == true)
                {
                    infoImage.Visibility = ViewStates.Visible;
                }
            }
        }

        private void HandleReplacementState(View view, string localizedString, ReplacementRequestState replacementState)
        {
            var replacementStateTextView = view.FindViewById<TextView>(Resource.Id.replacementState);
            if (localizedString != null)
            {
                replacementStateTextView.Text = localizedString;
                replacementStateTextView.Visibility = ViewStates.Visible;
                replacementStateTextView.SetTextColor(ColorHelper.ReplacementColor(replacementState, _context));
                replacementStateTextView.Background = ReplacementBorder(replacementState, _context);
            }
            else
            {
                replacementStateTextView.Visibility = ViewStates.Gone;
            }
        }

        private void HandleEligibleShift(View view, EligibleReplacementShift eligibleShift)
        {
            view.FindViewById<TextView>(Resource.Id.requesterEmployeeName).Text = eligibleShift.RequesterEmployeeName;
            var buttons = view.FindViewById<View>(Resource.Id.buttons);
            // Buttons are hidden first and shown again only while the shift is unanswered, so
            // answered shifts lose them.
            buttons.Visibility = ViewStates.Gone;
            if (!eligibleShift.HasResponded)
            {
                var acceptButton = buttons.FindViewById<ImageButton>(Resource.Id.accept);
                var declineButton = buttons.FindViewById<ImageButton>(Resource.Id.decline);
                acceptButton.Click += (sender, e) =>
                {
                    // The response is written onto the shift object itself before the callback
                    // receives it.
                    eligibleShift.ResponseState = ReplacementResponseState.Accepted;
                    _handleReplacementResponse.Invoke(eligibleShift);
                };
                declineButton.Click += (sender, e) =>
                {
                    eligibleShift.ResponseState = ReplacementResponseState.Refused;
                    _handleReplacementResponse.Invoke(eligibleShift);
                };
                buttons.Visibility = ViewStates.Visible;
            }
        }

        private void SetGeneralShiftProperties(View view, Shift shift, DateTime shiftDate)
        {
            var monthDayHolder = view.FindViewById<View>(Resource.Id.monthDayHolder);
            // Only the first shift of a day shows the day number and weekday; for example, a shift
            // starting on the 7th shows "7". Later shifts set the holder Invisible, which keeps
            // its width so rows stay aligned.
            if (_viewModel.IsFirstShiftOfDay(shift))
            {
                var dayView = view.FindViewById<TextView>(Resource.Id.day);
                var weekdayView = view.FindViewById<TextView>(Resource.Id.weekday);
                dayView.Text = shiftDate.Day.ToString(CultureInfo.InvariantCulture);
                weekdayView.Text = shift.GetWeekday();
                monthDayHolder.Visibility = ViewStates.Visible;
            }
            else
            {
                monthDayHolder.Visibility = ViewStates.Invisible;
            }

            var moduleHolder = view.FindViewById<View>(Resource.Id.moduleHolder);
            var timeView = moduleHolder.FindViewById<TextView>(Resource.Id.time);
            var departmentView = moduleHolder.FindViewById<TextView>(Resource.Id.department);
            var detailView = moduleHolder.FindViewById<TextView>(Resource.Id.task);
            timeView.Text = shift.GetDisplayText();
            departmentView.Text = shift.Department;
            detailView.Text = shift.GetTaskAndShopDescription();
            // The day's pause total is shown only under the last normal shift and only when it is
            // not zero. Nothing here hides the pause view in other cases.
            if (_viewModel.IsLastNormalShift(shift))
            {
                var pauseAmount = _viewModel.GetPauseDurationByDay(shift.StartTime.Date);

                var pauseView = view.FindViewById<TextView>(Resource.Id.pause);
                if (pauseAmount != TimeSpan.Zero)
                {
                    pauseView.Text = string.Format(
                        CultureInfo.CurrentCulture,
                        _context.GetString(Resource.String.scheduleoverview_pause_plus),
                        pauseAmount.FormatTimeSpan());
                    pauseView.Visibility = ViewStates.Visible;
                }
            }

            // The separator appears only under the last shift of a day and is removed from the
            // layout otherwise.
            view.FindViewById<View>(Resource.Id.separatorHolder).Visibility = _viewModel.IsLastShiftOfDay(shift) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Only the Accepted state gets the shape_replacement_pending border; every other state
        /// gets shape_replacement_normal.
        /// </summary>
        private static Drawable ReplacementBorder(ReplacementRequestState replacementRequestState, Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (replacementRequestState == ReplacementRequestState.Accepted)
            {
                return context.Resources.GetDrawable(Resource.Drawable.shape_replacement_pending);
            }

            return context.Resources.GetDrawable(Resource.Drawable.shape_replacement_normal);
        }
    }
}
