/*
 * Shows the user's clock status and offers clock in, pause and clock out, each of which is carried
 * out by the view model. The status is fetched in OnResume after its completion handler is
 * attached, except when the screen is finishing or returning from another screen. Each successful
 * clocking redraws the status from the view model without a new fetch. Both paths draw through
 * ShowClockTimeStatus, which maps the status to a text and shows the since-time only when one is
 * present.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.TimeRegistration;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using Microsoft.AppCenter.Analytics;
using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.TimeRegistration
{
    /// <summary>
    /// Screen for clocking in, pausing and clocking out; it shows the clock status that the server
    /// last gave.
    /// </summary>
    [Activity]
    public class TimeRegistrationActivity : BaseFragmentActivity<TimeRegistrationViewModel>
    {
        private TextView _txtClockStatus;
        private TextView _txtClockStatusSince;
        private Button _buttonClockIn;
        private Button _buttonClockPause;
        private Button _buttonClockOut;
        private Button _buttonFaq;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The analytics event is sent before base.OnCreate, and it is sent on every creation,
            // recreation included.
            Analytics.TrackEvent("Starting Time Registration");
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_time_registration);

            ViewModel = new TimeRegistrationViewModel();

            _txtClockStatus = FindViewById<TextView>(Resource.Id.txtClockStatus);
            _txtClockStatusSince = FindViewById<TextView>(Resource.Id.txtClockStatusSince);
            _buttonClockIn = FindViewById<Button>(Resource.Id.btnClockIn);
            _buttonClockPause = FindViewById<Button>(Resource.Id.btnClockPause);
            _buttonClockOut = FindViewById<Button>(Resource.Id.btnClockOut);
            _buttonFaq = FindViewById<Button>(Resource.Id.btnTimeRegistrationFaq);

            // The button handlers stay attached for the activity's whole life, unlike the view
            // model event, which is attached only while the screen is resumed.
            _buttonClockIn.Click += ClockInClick;
            _buttonClockPause.Click += ClockPauseClick;
            _buttonClockOut.Click += ClockOutClick;
            _buttonFaq.Click += NavigateToFaq;
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.SyncInitialClockTimeStatusCompleted += SyncInitialClockTimeStatusCompleted;

            // Asked once the answer is listened for.
            if (!IsFinishing && !BackFromPreviousActivity)
            {
                ViewModel.SyncInitialClockTimeStatus();
            }
        }

        protected override void OnPause()
        {
            // Must mirror the subscription in OnResume; otherwise the handler would be added again
            // on every resume and would run several times.
            ViewModel.SyncInitialClockTimeStatusCompleted -= SyncInitialClockTimeStatusCompleted;
            base.OnPause();
        }

        private void SyncInitialClockTimeStatusCompleted(object sender, EventArgs e)
        {
            ShowClockTimeStatus();
        }

        /// <summary>
        /// A refused clocking keeps the status shown; its error dialog comes from the base class.
        /// </summary>
        private async void ClockInClick(object sender, EventArgs e)
        {
            // Button events cannot be awaited, so this handler is async void; the view is redrawn
            // after the await, and only when the view model reports success.
            if (await ViewModel.ClockInAsync()) ShowClockTimeStatus();
        }

        private async void ClockPauseClick(object sender, EventArgs e)
        {
            if (await ViewModel.ClockPauseAsync()) ShowClockTimeStatus();
        }

        private async void ClockOutClick(object sender, EventArgs e)
        {
            if (await ViewModel.ClockOutAsync()) ShowClockTimeStatus();
        }

        private void ShowClockTimeStatus()
        {
            var clockTimeStatus = ViewModel.ClockTimeStatus;
            // No status means the server could not be asked; its error dialog has been shown.
            if (clockTimeStatus == null)
            {
                _txtClockStatus.Text = GetString(Resource.String.TimeRegistrationStatusUnknown);
                _txtClockStatusSince.Visibility = ViewStates.Gone;
                return;
            }

            _txtClockStatus.Text = GetString(GetStatusResourceId(clockTimeStatus.Status));

            if (clockTimeStatus.StatusSince.HasValue)
            {
                // The since-value fills the placeholder of the resource text using the current
                // culture, so the resource text decides how it is formatted.
                _txtClockStatusSince.Text = string.Format(CultureInfo.CurrentCulture, GetString(Resource.String.TimeRegistrationStatusSince), clockTimeStatus.StatusSince.Value);
                _txtClockStatusSince.Visibility = ViewStates.Visible;
            }
            else
            {
                _txtClockStatusSince.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Any status other than ClockedIn or OnBreak, ClockedOut included, is shown as clocked
        /// out.
        /// </summary>
        private static int GetStatusResourceId(ClockStatus status)
        {
            switch (status)
            {
                case ClockStatus.ClockedIn:
                    return Resource.String.TimeRegistrationClockedIn;
                case ClockStatus.OnBreak:
                    return Resource.String.TimeRegistrationOnBreak;
                default:
                    return Resource.String.TimeRegistrationClockedOut;
            }
        }
    }
}
