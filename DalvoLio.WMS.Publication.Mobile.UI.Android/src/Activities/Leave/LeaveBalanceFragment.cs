/*
 * Fills the balance tab from the host LeaveActivity's view model. OnCreateView binds the views,
 * hides the main container and wires up a details link that is not clickable yet. Each OnResume
 * takes the activity's current ViewModel, subscribes once to GetLeaveBalanceCompleted and asks for
 * the employee balance. When loading completes, either the unavailable reason is shown or the
 * balance, based-on date, indicative block and days row are filled according to the view model's
 * flags. The details link is enabled only when there are balance details, and it opens
 * LeaveBalanceDetailActivity through the host with the shared request code.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    [Activity]
    public class LeaveBalanceFragment : BaseFragment<LeaveViewModel>
    {
        private TextView _txtLeaveBalanceUnavailableReason;
        private TextView _txtCurrentLeaveBalance;
        private TextView _txtToBuildUp;
        private TextView _txtRequestedLeave;
        private TextView _txtTotalLeaveBalance;
        private TextView _txtBasedOn;
        private TextView _txtIndicativeTillDate;
        private ImageView _imgNavigateToCurrentLeaveBalanceDetails;
        private View _viewLeaveBalanceIndicatievContainer;
        private RelativeLayout _leaveBalanceMainContainer;
        private LinearLayout _navigateToLeaveBalanceDetailsView;
        private RelativeLayout _daysRow;
        private RelativeLayout _buildUpRow;
        private RelativeLayout _requestedRow;
        private RelativeLayout _totalLeaveBalanceRow;
        private TextView _txtCurrentLeaveBalanceInDays;

        public override void OnResume()
        {
            base.OnResume();
            // The cast assumes the fragment is hosted by LeaveActivity; any other host throws
            // InvalidCastException.
            var leaveActivity = (LeaveActivity) Activity;
            // Read on every resume, so a view model replaced in LeaveActivity.OnActivityResult is
            // used here as well.
            ViewModel = leaveActivity.ViewModel;

            // Removed first, so repeated resumes keep one handler for the event.
            ViewModel.GetLeaveBalanceCompleted -= HandleGetLeaveBalanceCompleted;
            ViewModel.GetLeaveBalanceCompleted += HandleGetLeaveBalanceCompleted;
            // The completion handler writes to the views bound in OnCreateView, which the fragment
            // lifecycle runs before OnResume.
            ViewModel.GetEmployeeLeaveBalance();
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            if (inflater == null) throw new ArgumentNullException(nameof(inflater));
            var view = inflater.Inflate(Resource.Layout.activity_leave_balance, container, false);
            _txtLeaveBalanceUnavailableReason = view.FindViewById<TextView>(Resource.Id.txtLeaveBalanceUnavailableReason);
            _txtCurrentLeaveBalance = view.FindViewById<TextView>(Resource.Id.txtLeaveBalance);
            _txtToBuildUp = view.FindViewById<TextView>(Resource.Id.txtToBuildUp);
            _txtRequestedLeave = view.FindViewById<TextView>(Resource.Id.txtRequestedLeave);
            _txtTotalLeaveBalance = view.FindViewById<TextView>(Resource.Id.txtTotalLeaveBalance);
            _txtBasedOn = view.FindViewById<TextView>(Resource.Id.txtBasedOn);
            _txtIndicativeTillDate = view.FindViewById<TextView>(Resource.Id.txtIndicativeTillDate);
            _imgNavigateToCurrentLeaveBalanceDetails = view.FindViewById<ImageView>(Resource.Id.imgLeaveBalance);
            _viewLeaveBalanceIndicatievContainer = view.FindViewById<View>(Resource.Id.view_leaveBalanceIndicative);
            _leaveBalanceMainContainer = view.FindViewById<RelativeLayout>(Resource.Id.leaveBalance_mainContainer);
            _navigateToLeaveBalanceDetailsView =
                view.FindViewById<LinearLayout>(Resource.Id.navigateToLeaveBalanceDetails);
            _daysRow = view.FindViewById<RelativeLayout>(Resource.Id.daysRow);
            _txtCurrentLeaveBalanceInDays = view.FindViewById<TextView>(Resource.Id.txtLeaveBalanceInDays);
            _buildUpRow = view.FindViewById<RelativeLayout>(Resource.Id.buildUpRow);
            _requestedRow = view.FindViewById<RelativeLayout>(Resource.Id.requestedRow);
            _totalLeaveBalanceRow = view.FindViewById<RelativeLayout>(Resource.Id.totalLeaveBalanceRow);

            _navigateToLeaveBalanceDetailsView.Click += NavigateToLeaveBalanceDetailActivity;
            // Must come after the Click subscription, since attaching a click listener makes an
            // Android view clickable. HandleGetLeaveBalanceCompleted turns it on only when there
            // are details to show.
            _navigateToLeaveBalanceDetailsView.Clickable = false;
            // Hidden until a successful load shows it.
            _leaveBalanceMainContainer.Visibility = ViewStates.Gone;

            return view;
        }

        private void NavigateToLeaveBalanceDetailActivity(object sender, EventArgs e)
        {
            using (var leaveBalanceDetailActivityIntent =
                new Intent(Activity, typeof(LeaveBalanceDetailActivity)))
            {
                // The whole view model is sent under the extra key that LeaveBalanceDetailActivity
                // reads.
                var serializedLeaveBalanceViewModel = JsonSerializer.Serialize(ViewModel);
                leaveBalanceDetailActivityIntent.PutExtra("SerializedLeaveBalanceViewModel",
                    serializedLeaveBalanceViewModel);
                // Started through the host so the result arrives in LeaveActivity.OnActivityResult
                // with the shared request code.
                Activity.StartActivityForResult(leaveBalanceDetailActivityIntent,
                    LeaveActivity.FragmentActivitiesRequestCode);
            }
        }

        void HandleGetLeaveBalanceCompleted(object sender, EventArgs e)
        {
            // On the unavailable path, the method returns before any balance views are touched.
            if (!ViewModel.HasEmployeeLeaveBalanceInformation)
            {
                SetEmployeeLeaveBalanceToUnavailable();
                return;
            }

            _leaveBalanceMainContainer.Visibility = ViewStates.Visible;
            // BasedOnDate is formatted into the LeaveBasedOnDate resource string using the current
            // UI culture.
            _txtBasedOn.Text = string.Format(CultureInfo.CurrentUICulture,
                Application.Context.Resources.GetString(Resource.String.LeaveBasedOnDate), ViewModel.BasedOnDate);
            // The current balance is always formatted with the days flag false, even when leave is
            // kept in days; that case is shown separately in the days row below.
            _txtCurrentLeaveBalance.Text =
                FormatHelper.FormatTimeSpanWithPostfix(ViewModel.CurrentLeaveBalance, Application.Context, false);

            EnableNavigationToLeaveBalanceDetails();

            // Without an indicative balance, its whole container is hidden rather than left
            // showing older values.
            if (ViewModel.HasIndicativeLeaveBalance)
            {
                SetIndicativeLeaveBalanceValues();
            }
            else
            {
                _viewLeaveBalanceIndicatievContainer.Visibility = ViewStates.Gone;
            }

            // In days mode the days row replaces the build-up row, which fits
            // SetIndicativeLeaveBalanceValues not filling the build-up text in that mode.
            if (ViewModel.HasLeaveInDays)
            {
                _daysRow.Visibility = ViewStates.Visible;
                _buildUpRow.Visibility = ViewStates.Gone;
                _txtCurrentLeaveBalanceInDays.Text =
                    FormatHelper.FormatTimeSpanWithPostfix(ViewModel.CurrentLeaveBalanceInDays, Application.Context,
                        ViewModel.HasLeaveInDays);
            }
            else
            {
                _daysRow.Visibility = ViewStates.Gone;
            }
        }

        private void EnableNavigationToLeaveBalanceDetails()
        {
            // The arrow image and the link's clickability are switched together, so the link never
            // looks active while it cannot be tapped.
            if (ViewModel.HasCurrentLeaveBalanceDetails)
            {
                _imgNavigateToCurrentLeaveBalanceDetails.Visibility = ViewStates.Visible;
                _navigateToLeaveBalanceDetailsView.Clickable = true;
            }

            else
            {
                _imgNavigateToCurrentLeaveBalanceDetails.Visibility = ViewStates.Gone;
                _navigateToLeaveBalanceDetailsView.Clickable = false;
            }
        }

        /// <summary>
        /// Hides the main container and shows the fixed unavailable message in its place.
        /// </summary>
        private void SetEmployeeLeaveBalanceToUnavailable()
        {
            _leaveBalanceMainContainer.Visibility = ViewStates.Gone;
            _txtLeaveBalanceUnavailableReason.Visibility =
                ViewStates.Visible;
            _txtLeaveBalanceUnavailableReason.Text =
                GetString(Resource.String.EmployeeLeaveBalanceUnavailableReason);
        }

        /// <summary>
        /// Requested and total leave are formatted with the days flag, while the build-up value is
        /// formatted only when leave is not in days. The till-date text is filled in and the
        /// indicative container is made visible last.
        /// </summary>
        private void SetIndicativeLeaveBalanceValues()
        {
            var hasLeaveInDays = ViewModel.HasLeaveInDays;
            _txtRequestedLeave.Text = FormatHelper.FormatTimeSpanWithPostfix(ViewModel.RequestedLeave,
                Application.Context, hasLeaveInDays);
            _txtTotalLeaveBalance.Text = FormatHelper.FormatTimeSpanWithPostfix(ViewModel.TotalLeaveBalance,
                Application.Context, hasLeaveInDays);

            if (!hasLeaveInDays)
            {
                _txtToBuildUp.Text =
                    FormatHelper.FormatTimeSpanWithPostfix(ViewModel.ToBuildUpLeave, Application.Context,
                        hasLeaveInDays);
            }

            // IndicativeTillDate is formatted into its resource string using the current UI
            // culture.
            _txtIndicativeTillDate.Text = string.Format(CultureInfo.CurrentUICulture,
                Application.Context.Resources.GetString(Resource.String.LeaveIndicativeBalanceTillDate),
                ViewModel.IndicativeTillDate);
            _viewLeaveBalanceIndicatievContainer.Visibility = ViewStates.Visible;
        }
    }
}
