/*
 * Read-only detail screen for one requested replacement shift. OnCreate expects the shift as JSON
 * in the SerializedReplacementDetails intent extra, which the schedule overview writes, and throws
 * if the JSON cannot be read. SetView then fills in the day, weekday, time, department, task and
 * rejection reason. HandleReplacementState shows the request state as a localized, colored,
 * bordered label.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Schedule
{
    [global::Android.App.ActivityAttribute]
    public class ReplacementDetailsActivity : BaseFragmentActivity<BaseViewModel>
    {
        /// <summary>
        /// Maps each request state to its display text; filled in OnCreate before the view is set
        /// up.
        /// </summary>
        private Dictionary<ReplacementRequestState, string> _localizedStateStrings;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Schedule_activity_compose_details);
            _localizedStateStrings = LocalizationHelper.GetLocalizedStrings<ReplacementRequestState>(this);

            // A missing or unreadable extra ends in an exception rather than an empty screen.
            if (!JsonSerializer.TryDeserialize<RequestedReplacementShift>(Intent.GetStringExtra("SerializedReplacementDetails"), true, out var requestedReplacement))
            {
                throw new InvalidOperationException("Requested replacement not found");
            }

            SetView(requestedReplacement);
        }

        private void SetView(RequestedReplacementShift requestedReplacement)
        {
            var dayLayout = FindViewById<View>(Resource.Id.layoutDay);

            // Only the day-of-month number goes into the date box; the weekday name comes from the
            // shift itself.
            var shiftStarttime = requestedReplacement.StartTime.Date;
            var txtShiftDate = FindViewById<TextView>(Resource.Id.shift_details_date);
            var txtShiftDay = FindViewById<TextView>(Resource.Id.shift_details_day);

            txtShiftDate.Text = shiftStarttime.Day.ToString(CultureInfo.InvariantCulture);
            txtShiftDay.Text = requestedReplacement.GetWeekday(); 
            dayLayout.Visibility = ViewStates.Visible;

            var includedShift = FindViewById<View>(Resource.Id.included_shift_details);
            var txtShiftTime = includedShift.FindViewById<TextView>(Resource.Id.shift_info_time);
            var txtDepartement = includedShift.FindViewById<TextView>(Resource.Id.shift_info_departement);
            var txttask = includedShift.FindViewById<TextView>(Resource.Id.shift_info_task);

            txtShiftTime.Text = requestedReplacement.GetDisplayText(); 
            txtDepartement.Text = requestedReplacement.Department;
            txttask.Text = requestedReplacement.GetTaskAndShopDescription();

            var txtRejectionReason = FindViewById<TextView>(Resource.Id.txtRejectionReason);
            // Lets a long rejection reason scroll inside the text view.
            txtRejectionReason.MovementMethod = new ScrollingMovementMethod();
            txtRejectionReason.Text = requestedReplacement.RejectionReason;

            HandleReplacementState(requestedReplacement.RequestState);
        }

        private void HandleReplacementState(ReplacementRequestState replacementState)
        {
            var replacementStateLabel = FindViewById<TextView>(Resource.Id.replacement_state_label);
            // The dictionary lookup throws if the state has no localized entry.
            replacementStateLabel.Text = _localizedStateStrings[replacementState];
            replacementStateLabel.SetTextColor(ColorHelper.ReplacementColor(replacementState, this));
            replacementStateLabel.Background = ReplacementBorder(replacementState);
            replacementStateLabel.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Rejected gets the red border, and every other state gets the orange one.
        /// </summary>
        private Drawable ReplacementBorder(ReplacementRequestState replacementRequestState)
        {
            if (replacementRequestState == ReplacementRequestState.Rejected)
            {
                return Resources.GetDrawable(Resource.Drawable.BorderRed);
            }

            return Resources.GetDrawable(Resource.Drawable.BorderOrange);
        }
    }
}
