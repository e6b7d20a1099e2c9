/*
 * Collects a new leave request. The activity takes a LeaveViewModel from the
 * "SerializedLeaveRequestViewModel" extra and adds one date-and-time fragment for the begin and
 * one for the end. It copies the user's date, time, whole-day and note input into that view model.
 * Send asks the view model to register the request, and once completion is reported, the activity
 * returns the serialized view model to the caller with Result.Ok under the same key. Cancel just
 * finishes. Fragments are created in OnCreate, wired to the view model in OnStart and disposed in
 * Close.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    [Activity]
    public class LeaveRequestRegistrationActivity : BaseFragmentActivity<LeaveViewModel>
    {
        private FrameLayout _frmRegistrationSendButton;
        private FrameLayout _frmRegistrationCancelButton;
        private Switch _requestWholeDaySwitch;
        private EditText _descriptionEditText;
        private global::Android.Widget.TextView _txtLeaveRegistrationNote;
        /// <summary>
        /// Both fragments are created by the Display methods in OnCreate, so InitializeView, the
        /// switch handler and Close can rely on them being set.
        /// </summary>
        private LeaveRegistrationDateAndTimeFragment _fragmentBeginDateTime;
        private LeaveRegistrationDateAndTimeFragment _fragmentEndDateTime;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string serializedLeaveViewModel = Intent.GetStringExtra("SerializedLeaveRequestViewModel");
            LeaveViewModel deserializedViewModel;
            // When the extra is missing or unparsable, ViewModel is left unchanged.
            if(JsonSerializer.TryDeserialize(serializedLeaveViewModel, true, out deserializedViewModel))
            {
                ViewModel = deserializedViewModel;
            }

            SetContentView(Resource.Layout.activity_leave_request_registration);

            // The fragments are added here, before OnStart runs, because InitializeView there
            // reads and subscribes to them.
            DisplayBeginDateAndTimeFragment();
            DisplayEndDateAndTimeFragment();

            _frmRegistrationSendButton = FindViewById<FrameLayout>(Resource.Id.FrmRegistrationSendButton);
            _frmRegistrationCancelButton = FindViewById<FrameLayout>(Resource.Id.FrmRegistrationCancelButton);
            _requestWholeDaySwitch = FindViewById<Switch>(Resource.Id.switchWholeDay);
            _descriptionEditText = FindViewById<EditText>(Resource.Id.edtNote);
            _txtLeaveRegistrationNote = FindViewById<TextView>(Resource.Id.txtLeaveRegistrationNote);

            _requestWholeDaySwitch.CheckedChange += RequestWholeDaySwitchChanged;

            _frmRegistrationSendButton.Click += LeaveRegistrationSendClick;
            _frmRegistrationCancelButton.Click += (object sender, EventArgs args) => Close(true);

            // Every edit of the note is copied into LeaveRequestDescription, so the view model
            // holds the current text when send is tapped.
            _descriptionEditText.AfterTextChanged += (object sender, AfterTextChangedEventArgs args) =>
                ViewModel.LeaveRequestDescription = _descriptionEditText.Text;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs on each start, after the fragments exist, and copies the view model's dates and
            // earliest allowed date into them.
            InitializeView();
        }

        private void LeaveRegistrationSendClick(object sender, EventArgs eventArgs)
        {
            // Removed first, so tapping send again leaves one handler that calls Close.
            ViewModel.RegisterLeaveRequestCompleted -= RegisterLeaveRequestCompleted;
            ViewModel.RegisterLeaveRequestCompleted += RegisterLeaveRequestCompleted;

            // Closing is left to the RegisterLeaveRequestCompleted handler.
            ViewModel.RegisterEmployeeLeaveRequest();
        }

        private void RegisterLeaveRequestCompleted(object sender, EventArgs e)
        {
            Close(false);
        }

        private void Close(bool isCancelAction)
        {
            // Both fragments are disposed on every close, whether it comes from cancel or send.
            _fragmentBeginDateTime.Dispose();
            _fragmentEndDateTime.Dispose();

            // Cancel finishes without setting a result or a result intent.
            if (isCancelAction)
            {
                Finish();
                return;
            }

            using (var resultIntent = new global::Android.Content.Intent())
            {
                // The updated view model goes back under the same extra key it arrived with, so
                // the caller can deserialize it the same way.
                string leaveViewModel = JsonSerializer.Serialize(ViewModel);
                resultIntent.PutExtra("SerializedLeaveRequestViewModel", leaveViewModel);

                SetResult(Result.Ok, resultIntent);

                Finish();
            }
        }

        private void InitializeView()
        {
            _fragmentBeginDateTime.SelectedDate = ViewModel.StartTime.Date;
            _fragmentEndDateTime.SelectedDate = ViewModel.EndTime.Date;

            _fragmentBeginDateTime.MinimumDate = ViewModel.EarliestLeaveRequestDate;
            _fragmentEndDateTime.MinimumDate = ViewModel.EarliestLeaveRequestDate;

            // A date change keeps the current time of day: with StartTime at 09:30, picking a new
            // day gives that day at 09:30.
            _fragmentBeginDateTime.SelectedDateChanged += (object o, DateTime dateTime) => { ViewModel.StartTime = dateTime.Date + ViewModel.StartTime.TimeOfDay; };
            _fragmentEndDateTime.SelectedDateChanged += (object o, DateTime dateTime) => { ViewModel.EndTime = dateTime.Date + ViewModel.EndTime.TimeOfDay; };

            // A time change keeps the current date and replaces only the time of day, so 14:15
            // sets StartTime to its same day at 14:15.
            _fragmentBeginDateTime.SelectedTimeChanged += (object o, TimeSpan timeSpan) => { ViewModel.StartTime = ViewModel.StartTime.Date + timeSpan; };
            _fragmentEndDateTime.SelectedTimeChanged += (object o, TimeSpan timeSpan) => { ViewModel.EndTime = ViewModel.EndTime.Date + timeSpan; };
        }

        private void RequestWholeDaySwitchChanged(object sender, EventArgs e)
        {
            var beginDateLabel = _fragmentBeginDateTime.TextViewTime;
            var endDateLabel = _fragmentEndDateTime.TextViewTime;

            // If either fragment has no time label yet, the switch change is ignored and AllDay is
            // not updated.
            if (beginDateLabel == null || endDateLabel == null)
            {
                return;
            }

            // Checking whole day hides both time labels and the note text, and unchecking shows
            // them again.
            endDateLabel.Visibility = _txtLeaveRegistrationNote.Visibility = beginDateLabel.Visibility = _requestWholeDaySwitch.Checked ? global::Android.Views.ViewStates.Gone : global::Android.Views.ViewStates.Visible;

            ViewModel.AllDay = _requestWholeDaySwitch.Checked;

            if(ViewModel.AllDay)
            {
                // Whole-day requests reset both fragment times to midnight.
                _fragmentBeginDateTime.SelectedTime = TimeSpan.Zero;
                _fragmentEndDateTime.SelectedTime = TimeSpan.Zero;
            }
        }

        private void DisplayBeginDateAndTimeFragment()
        {
            var transaction = FragmentManager.BeginTransaction();

            // The begin fragment uses Earlier rounding and the end fragment uses Later rounding.
            _fragmentBeginDateTime = new LeaveRegistrationDateAndTimeFragment(TimeRoundingBehavior.Earlier);

            transaction.Add(Resource.Id.FrmLeaveRequestDetailDateContainerBegin, _fragmentBeginDateTime);
            transaction.Commit();
        }

        private void DisplayEndDateAndTimeFragment()
        {
            var transaction = FragmentManager.BeginTransaction();

            _fragmentEndDateTime = new LeaveRegistrationDateAndTimeFragment(TimeRoundingBehavior.Later);

            transaction.Add(Resource.Id.FrmLeaveRequestDetailDateContainerEnd, _fragmentEndDateTime);
            transaction.Commit();
        }
    }
}
