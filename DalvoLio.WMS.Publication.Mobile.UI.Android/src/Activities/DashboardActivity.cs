/*
 * Home screen of feature tiles. OnCreate looks up the buttons and wires their clicks and the view
 * model's events. Each OnStart asks the view model to renew the access token, and the tiles are
 * only enabled or disabled once RenewAccessTokenCompleted fires. That handler then opens a module
 * flagged by a notification and follows a deeplink from the intent's data. Both the "user no
 * longer valid" dialog and the log-off confirmation end in ViewModel.LogOff, whose LogOffCompleted
 * event returns to MainActivity. Feedback builds a mail with device details, and Back sends the
 * user to the launcher instead of closing the screen.
 */
using System;
using System.Globalization;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Device;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Availability;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Freizeit;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.TimeRegistration;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Schedule;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.WorkedHours;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Uri = Android.Net.Uri;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities
{
    [Activity]
    public class DashboardActivity : BaseFragmentActivity<DashboardViewModel>
    {
        // The max opacity
        private const float AlphaForMaxVisibility = 1.0f;

        /// <summary>
        /// Tile buttons are looked up once in OnCreate; their Enabled state is set later by
        /// DetermineTiles and SetButtonAttributes.
        /// </summary>
        private Button _buttonSchedule;
        private Button _buttonLeave;
        private Button _buttonFeedback;
        private Button _buttonLogoff;
        private Button _buttonFaq;
        private Button _buttonAvailability;
        private Button _buttonWorkedHours;
        private Button _buttonTimeRegistration;
        private Button _buttonFreizeit;
        private Button _buttonSchoolSchedule;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Dashboard);

            // The view model is created and its events subscribed before OnStart calls
            // RenewAccessToken, so the completion event cannot be raised with no handler attached.
            ViewModel = new DashboardViewModel();
            ViewModel.RenewAccessTokenCompleted += RenewAccessTokenCompleted;
            ViewModel.LogOffCompleted += LogOffCompleted;
            ViewModel.UserNoLongerValid += UserNoLongerValid;

            _buttonSchedule = FindViewById<Button>(Resource.Id.btn_schedule_overview);
            _buttonLeave = FindViewById<Button>(Resource.Id.btn_leave);
            _buttonFeedback = FindViewById<Button>(Resource.Id.btn_feedback);
            _buttonSchoolSchedule = FindViewById<Button>(Resource.Id.btn_schoolschedule);
            _buttonLogoff = FindViewById<Button>(Resource.Id.btn_log_off);
            _buttonFaq = FindViewById<Button>(Resource.Id.btn_faq);
            _buttonAvailability = FindViewById<Button>(Resource.Id.btn_availability);
            _buttonWorkedHours = FindViewById<Button>(Resource.Id.btn_workedHours);
            _buttonTimeRegistration = FindViewById<Button>(Resource.Id.btn_time_registration);
            _buttonFreizeit = FindViewById<Button>(Resource.Id.btn_freizeit);

            _buttonSchedule.Click += ScheduleClick;
            _buttonLeave.Click += LeaveClick;
            _buttonFeedback.Click += FeedbackClick;
            _buttonSchoolSchedule.Click += SchoolScheduleClick;
            _buttonLogoff.Click += LogoffClick;
            _buttonFaq.Click += NavigateToFaq;
            _buttonAvailability.Click += AvailabilityClick;
            _buttonWorkedHours.Click += WorkedHoursClick;
            _buttonTimeRegistration.Click += TimeRegistrationClick;
            _buttonFreizeit.Click += FreizeitClick;

            // The Freizeit tile starts Invisible, which keeps its space in the layout, and
            // DetermineTiles shows it only when the feature is applicable.
            _buttonFreizeit.Visibility = ViewStates.Invisible;
        }

        private void UserNoLongerValid(object sender, EventArgs e)
        {
            // The general alert title is placed into the message resource's format slot;
            // confirming the dialog logs off, which leads to LogOffCompleted.
            var message = string.Format(CultureInfo.InvariantCulture, GetString(Resource.String.userMessage_errorMultipleParties), GetString(Resource.String.alert_general_title));
            AlertDialog = AlertDialogHelper.GetAlertDialog(message, string.Empty, this, false, () => ViewModel.LogOff());
            AlertDialog.Show();
        }

        private void SchoolScheduleClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(SchoolScheduleOverviewActivity)))
            {
                StartActivity(intent);
            }
        }

        private void AvailabilityClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(AvailabilityActivity)))
            {
                StartActivity(intent);
            }
        }

        private void WorkedHoursClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(WorkedHoursActivity)))
            {
                StartActivity(intent);
            }
        }

        private void TimeRegistrationClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(TimeRegistrationActivity)))
            {
                StartActivity(intent);
            }
        }

        private void FreizeitClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(FreizeitActivity)))
            {
                StartActivity(intent);
            }
        }

        private void LogOffCompleted(object sender, EventArgs e)
        {
            // Runs after ViewModel.LogOff finishes, whether the log-off came from the logoff tile
            // or from the invalid-user dialog.
            NavigateToMainActivity();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Renewal is skipped when the activity is already finishing, so no completion handler
            // runs for a screen that is going away.
            if (!IsFinishing)
            {
                ViewModel.RenewAccessToken();
            }
        }

        /// <summary>
        /// Tiles are set first, then the notification module is opened, then the deeplink is
        /// followed. If both of the last two start an activity, the deeplink target is started last
        /// and so opens above the schedule.
        /// </summary>
        private void RenewAccessTokenCompleted(object sender, EventArgs e)
        {
            DetermineTiles();
            GoToModuleWithNotification();

            // LastPathSegment keeps only the final segment; for example, data ending in
            // /leave-requests gives "leave-requests".
            var redirectPath = Intent.Data != null ? Intent.Data.LastPathSegment : string.Empty;
            RedirectToDeeplink(redirectPath);
        }

        /// <summary>
        /// Matching is a case-insensitive prefix test, so "Schedule-Overview" opens the schedule.
        /// None of the three prefixes starts another, so at most one activity is started, and an
        /// unknown or empty path starts nothing.
        /// </summary>
        private void RedirectToDeeplink(string redirectPath)
        {
            if (!string.IsNullOrWhiteSpace(redirectPath))
            {
                if (redirectPath.StartsWith("leave-requests", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var intent = new Intent(this, typeof(LeaveActivity)))
                    {
                        StartActivity(intent);
                    }
                }

                if (redirectPath.StartsWith("schedule-overview", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var intent = new Intent(this, typeof(ScheduleOverviewActivity)))
                    {
                        StartActivity(intent);
                    }
                }

                if (redirectPath.StartsWith("availability", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var intent = new Intent(this, typeof(AvailabilityActivity)))
                    {
                        StartActivity(intent);
                    }
                }
            }
        }

        private void GoToModuleWithNotification()
        {
            // Only ScheduleOverview is handled; any other notification module value leaves the
            // dashboard as it is.
            if (ViewModel.NotificationModule == NotificationModule.ScheduleOverview)
            {
                StartSchedule();
            }
        }

        private void DetermineTiles()
        {
            // Each tile is enabled only when its flag is set in EnabledFeatures.
            SetButtonAttributes(Features.Schedule, _buttonSchedule);
            SetButtonAttributes(Features.SchoolSchedule, _buttonSchoolSchedule);
            SetButtonAttributes(Features.Leave, _buttonLeave);
            SetButtonAttributes(Features.Availability, _buttonAvailability);
            SetButtonAttributes(Features.WorkedHours, _buttonWorkedHours);
            SetButtonAttributes(Features.TimeRegistration, _buttonTimeRegistration);

            // The EmployeeInformation feature swaps only the top icon of the schedule tile;
            // passing null clears the left, right and bottom drawables.
            if (ViewModel.EnabledFeatures.HasFlag(Features.EmployeeInformation))
            {
                var drawableIcon = ContextCompat.GetDrawable(this, Resource.Drawable.icon_dashboard_tile_account);
                _buttonSchedule.SetCompoundDrawablesWithIntrinsicBounds(null, drawableIcon, null, null);
            }

            // Visibility depends on ApplicableFeatures, while SetButtonAttributes still sets
            // Enabled from EnabledFeatures. An applicable but not enabled feature therefore shows
            // a disabled tile.
            if ((ViewModel.ApplicableFeatures & Features.Freizeit) == Features.Freizeit)
            {
                _buttonFreizeit.Visibility = ViewStates.Visible;
                SetButtonAttributes(Features.Freizeit, _buttonFreizeit);
            }
        }

        /// <summary>
        /// Alpha is written only on the enabled path; a disabled tile keeps whatever alpha it
        /// already had.
        /// </summary>
        private void SetButtonAttributes(Features flag, Button button)
        {
            if (ViewModel.EnabledFeatures.HasFlag(flag))
            {
                button.Enabled = true;
                button.Alpha = AlphaForMaxVisibility;
            }
            else
            {
                button.Enabled = false;
            }
        }

        private void ScheduleClick(object sender, EventArgs e)
        {
            StartSchedule();
        }

        private void StartSchedule()
        {
            using (var intent = new Intent(this, typeof(ScheduleOverviewActivity)))
            {
                StartActivity(intent);
            }
        }

        private void LeaveClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(LeaveActivity)))
            {
                StartActivity(intent);
            }
        }

        private void FeedbackClick(object sender, EventArgs e)
        {
            // The callback runs with the user's answer; device info is read and the mail composed
            // only on "yes".
            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(Resource.String.feedback, this, userConfirmed =>
            {
                if (userConfirmed)
                {
                    var deviceInfo = ViewModel.RetrieveDeviceInfo();
                    var message = ComposeMailMessage(deviceInfo);
                    InitiateMailActivity(message, deviceInfo);
                }
            });
            AlertDialog.Show();
        }

        private void LogoffClick(object sender, EventArgs e)
        {
            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(Resource.String.logoff, this, userConfirmed =>
            {
                if (userConfirmed)
                {
                    ViewModel.LogOff();
                }
            });
            AlertDialog.Show();
        }

        /// <summary>
        /// Instead of finishing the dashboard, Back launches the home screen in a new, cleared
        /// task, so the dashboard stays in its own task.
        /// </summary>
        public override void OnBackPressed()
        {
            using (var intent = new Intent(Intent.ActionMain))
            {
                intent.AddCategory(Intent.CategoryHome);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Produces a header line "label:", three lines each starting with "-" (OS version prefixed
        /// with "Android-", device model, and functional and technical app versions separated by a
        /// space), an empty line, then a "label:" line after which the user types. All labels come
        /// from string resources.
        /// </summary>
        private string ComposeMailMessage(DeviceInfo deviceInfo)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}:", Resources.GetString(Resource.String.feedbackDeviceInfo)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "-Android-{0}: {1}", Resources.GetString(Resource.String.feedbackSystemVersion), deviceInfo.OperatingSystemVersion));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "-{0}: {1}", Resources.GetString(Resource.String.feedbackDevice), deviceInfo.DeviceModel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "-{0}: {1} {2}", Resources.GetString(Resource.String.feedbackAppVersion), deviceInfo.AppFunctionalVersion, deviceInfo.AppTechnicalVersion));
            // AppendLine has already ended the previous line, so this adds the empty line between
            // the device block and the message label.
            sb.Append(Environment.NewLine);
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}:", Resources.GetString(Resource.String.feedbackMessage)));
            return sb.ToString();
        }

        private void InitiateMailActivity(string message, DeviceInfo deviceInfo)
        {
            // The message/rfc822 type limits the chooser to apps that take an e-mail; ExtraEmail
            // must be a string array, hence the one-element array.
            using (var intent = new Intent(Intent.ActionSend))
            {
                intent.PutExtra(Intent.ExtraEmail, new[] { ViewModel.FeedbackEmailAddress });
                intent.PutExtra(Intent.ExtraSubject, string.Format(CultureInfo.InvariantCulture, "{0} {1}", Resources.GetString(Resource.String.feedbackSubject), deviceInfo.AppName));
                intent.PutExtra(Intent.ExtraText, message);
                intent.SetType("message/rfc822");
                using (var chooserIntent = Intent.CreateChooser(intent, Resources.GetString(Resource.String.feedbackPopup)))
                {
                    StartActivity(chooserIntent);
                }
            }
        }
    }
}
