/*
 * Shows a single leave request read-only. OnCreate reads the JSON in the
 * "SerializedLeaveRequestDetails" intent extra into a LeaveRequestDetail and fills the remarks,
 * duration and state views from it. Missing employee remarks are replaced by a placeholder string
 * in dark gray, and manager remarks can scroll. The state label shows the localized state name on
 * a background tinted with that state's color.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    [global::Android.App.Activity]
    public class LeaveRequestDetailActivity : BaseFragmentActivity<BaseViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_leave_request_detail);

            string serializedLeaveRequestDetails = Intent.GetStringExtra("SerializedLeaveRequestDetails");

            LeaveRequestDetail leaveRequestDetail;
            // If the extra is absent or fails to parse, creation stops with an exception instead
            // of showing an empty screen.
            if (!JsonSerializer.TryDeserialize(serializedLeaveRequestDetails, true, out leaveRequestDetail))
            {
                throw new System.InvalidOperationException("leave request details not found");
            }

            var tvRemarksManager = FindViewById<TextView>(Resource.Id.TxtLeaveRequestDetailRemarksManager);
            // ScrollingMovementMethod lets manager remarks that are longer than the view scroll
            // inside it.
            tvRemarksManager.MovementMethod = new ScrollingMovementMethod();

            var tvRemarksEmployee = FindViewById<TextView>(Resource.Id.TxtLeaveRequestDetailRemarksEmployee);
            var txtLeaveRequestDetailTimes = FindViewById<TextView>(Resource.Id.TxtLeaveRequestDetailTimes);
            var txtLeaveRequestDetailState = FindViewById<TextView>(Resource.Id.TxtLeaveRequestDetailState);

            // Real employee remarks are shown in black, and the empty-remarks placeholder in dark
            // gray, so the two can be told apart.
            if (leaveRequestDetail.HasEmployeeRemarks)
            {
                tvRemarksEmployee.Text = leaveRequestDetail.EmployeeRemarks;
                tvRemarksEmployee.SetTextColor(Color.Black);
            }
            else
            {
                tvRemarksEmployee.Text = Resources.GetString(Resource.String.timetracker_details_remarks_empty);
                tvRemarksEmployee.SetTextColor(Color.DarkGray);
            }
            tvRemarksManager.Text = leaveRequestDetail.ManagerRemarks;
            txtLeaveRequestDetailTimes.Text = leaveRequestDetail.FormattedDuration;

            // The state label's background is cast to GradientDrawable so that SetColor below can
            // recolor its fill with the state color.
            var drawable = (GradientDrawable)txtLeaveRequestDetailState.Background;
            var stateStrings = LocalizationHelper.GetLocalizedStrings<RequestState>(this);

            // The localized strings are looked up by state, so they need an entry for every
            // RequestState value the detail can carry.
            txtLeaveRequestDetailState.Text = stateStrings[leaveRequestDetail.State];
            drawable.SetColor(ColorHelper.LeaveRequestColor(leaveRequestDetail.State));
        }
    }
}
