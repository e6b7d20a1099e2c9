/*
 * Lets the user choose a start and end date and build a list of weekly shifts for a new school
 * timetable, then registers it through the view model and passes the result back to the screen
 * that started it. OnCreate creates the view model and wires up the controls. OnResume subscribes
 * to the view model's events and redraws everything, and OnPause unsubscribes again, so the view
 * is only updated while it is visible. Each shift is entered on a separate screen started for a
 * result, and the returned shift is inserted in OnActivityResult. The date picker calls back into
 * OnDateSet, which reads a flag set when the dialog was opened to decide which date to change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.SchoolSchedule
{
    /// <summary>
    /// Screen for registering a new school timetable pattern; on success it returns all patterns
    /// of the employee to the caller under SerializedSchoolPatterns.
    /// </summary>
    [Activity]
    public class SchoolScheduleRegistrationActivity : BaseFragmentActivity<RegistrationViewModel>, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Extra keys shared with the shift screen: the shifts already entered, and the shift it
        /// returns.
        /// </summary>
        public const string SchoolShiftsExtra = "SchoolShifts";
        public const string SchoolShiftExtra = "SchoolShift";

        private TextView _startDateTextView;
        private TextView _startWeekTextView;
        private TextView _endDateTextView;
        private TextView _endWeekTextView;
        private ListView _shiftsListView;
        private Button _addShiftButton;
        private Button _registerButton;

        /// <summary>
        /// Built over the view model, with RemoveSchoolShift as its delete callback; it is redrawn
        /// through NotifyDataSetChanged whenever the shifts change or a day enters edit mode.
        /// </summary>
        private SchoolScheduleShiftsAdapter _shiftsAdapter;

        /// <summary>
        /// Tells OnDateSet which of the two dates the open date picker is for.
        /// </summary>
        private bool _isPickingEndDate;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_school_schedule_registration);

            // The view model is created fresh here and is not restored from savedInstanceState.
            // SetInitialValues supplies the defaults that OnResume then draws.
            ViewModel = new RegistrationViewModel();
            ViewModel.SetInitialValues();

            _startDateTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_start_date);
            _startWeekTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_start_week);
            _endDateTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_end_date);
            _endWeekTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_end_week);
            _shiftsListView = FindViewById<ListView>(Resource.Id.listview_school_schedule_registration_shifts);
            _addShiftButton = FindViewById<Button>(Resource.Id.button_school_schedule_add_shift);
            _registerButton = FindViewById<Button>(Resource.Id.button_school_schedule_register);

            _shiftsAdapter = new SchoolScheduleShiftsAdapter(this, ViewModel, ViewModel.RemoveSchoolShift);
            _shiftsListView.Adapter = _shiftsAdapter;

            _startDateTextView.Click += (object sender, EventArgs args) => ShowDateDialog(false);
            _endDateTextView.Click += (object sender, EventArgs args) => ShowDateDialog(true);
            // A long click puts that day in edit mode, which offers delete for its shifts.
            _shiftsListView.ItemLongClick += ShiftsListViewLongClick;
            _addShiftButton.Click += AddShiftClick;
            // The outcome arrives through RegistrationCompleted, and the button's enabled state
            // follows CanRegisterChanged; both are handled only while the screen is resumed.
            _registerButton.Click += (object sender, EventArgs args) => ViewModel.RegisterSchoolSchedule();
        }

        protected override void OnResume()
        {
            base.OnResume();

            ViewModel.UserStartDateChanged += UserStartDateChanged;
            ViewModel.UserEndDateChanged += UserEndDateChanged;
            ViewModel.SchoolScheduleShiftsMutationCompleted += SchoolScheduleShiftsMutationCompleted;
            ViewModel.CanRegisterChanged += CanRegisterChanged;
            ViewModel.RegistrationCompleted += RegistrationCompleted;

            // Changes made while paused (the initial values, a shift inserted in OnActivityResult)
            // raised their events unheard, so the whole view is drawn again here.
            UserStartDateChanged(null, null);
            UserEndDateChanged(null, null);
            SchoolScheduleShiftsMutationCompleted(null, null);
            CanRegisterChanged(null, null);
        }

        protected override void OnPause()
        {
            // These lines must mirror the subscriptions in OnResume exactly. A handler left
            // attached here would be added a second time on the next resume and would then run
            // twice.
            ViewModel.UserStartDateChanged -= UserStartDateChanged;
            ViewModel.UserEndDateChanged -= UserEndDateChanged;
            ViewModel.SchoolScheduleShiftsMutationCompleted -= SchoolScheduleShiftsMutationCompleted;
            ViewModel.CanRegisterChanged -= CanRegisterChanged;
            ViewModel.RegistrationCompleted -= RegistrationCompleted;

            base.OnPause();
        }

        #region Dates

        private void ShowDateDialog(bool isEndDate)
        {
            // Set before the dialog opens, because OnDateSet receives only the picked values and
            // needs this flag to tell the start picker from the end picker.
            _isPickingEndDate = isEndDate;
            var selectedDate = isEndDate ? ViewModel.UserEndDate : ViewModel.UserStartDate;

            // The Android date picker counts months from zero, and OnDateSet adds one back, which
            // keeps the dialog and DateTime in step.
            using (var datePickerDialog = new DatePickerDialog(this, Resource.Style.SpinnerDatePicker, this, selectedDate.Year,
                selectedDate.GetMonth(), selectedDate.Day))
            {
                // The end can not lie before the start; neither can lie beyond the maximum date.
                datePickerDialog.DatePicker.MinDate = (isEndDate ? ViewModel.UserStartDate : ViewModel.MinimumStartDate).GetEpochMilliseconds();
                datePickerDialog.DatePicker.MaxDate = ViewModel.MaximumDate.GetEpochMilliseconds();
                datePickerDialog.ShowWithDalvoLioDefaults();
            }
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // For example, monthOfYear 11 and dayOfMonth 31 become month 12, day 31 of the picked
            // year.
            var date = new DateTime(year, monthOfYear + 1, dayOfMonth);

            // Only the view model is set here; the labels change through the date-changed handlers
            // below.
            if (_isPickingEndDate)
            {
                ViewModel.UserEndDate = date;
            }
            else
            {
                ViewModel.UserStartDate = date;
            }
        }

        private void UserStartDateChanged(object sender, EventArgs e)
        {
            _startDateTextView.Text = GetDateText(Resource.String.school_schedule_start_date, ViewModel.UserStartDate);
            _startWeekTextView.Text = GetWeekText(ViewModel.StartWeek, ViewModel.NewPattern.StartYear);
        }

        private void UserEndDateChanged(object sender, EventArgs e)
        {
            _endDateTextView.Text = GetDateText(Resource.String.school_schedule_end_date, ViewModel.UserEndDate);
            _endWeekTextView.Text = GetWeekText(ViewModel.EndWeek, ViewModel.NewPattern.EndYear);
        }

        private string GetDateText(int formatResourceId, DateTime date)
        {
            // The format resource holds one placeholder, which receives the date already written
            // in the app's date format resource; both steps use the current culture.
            return string.Format(CultureInfo.CurrentCulture, GetString(formatResourceId),
                date.ToString(GetString(Resource.String.main_date_format), CultureInfo.CurrentCulture));
        }

        private string GetWeekText(int week, int year)
        {
            // The week resource takes the week number as its first argument and the year as its
            // second.
            return string.Format(CultureInfo.CurrentCulture, GetString(Resource.String.school_schedule_week), week, year);
        }

        #endregion

        #region Shifts

        private void AddShiftClick(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(SchoolScheduleShiftRegistrationActivity)))
            {
                // The shifts already entered go along, so the shift screen can check a new one for
                // overlap.
                intent.PutExtra(SchoolShiftsExtra, JsonSerializer.Serialize(ViewModel.SchoolShiftsByDay.SelectMany(day => day).ToList()));
                // RequestCode comes from the base class and is checked again in OnActivityResult,
                // so only this request's answer is handled there.
                StartActivityForResult(intent, RequestCode);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A shift is inserted only when the request code matches, the result is Ok and the
            // JSON reads back as a Shift. A cancelled shift screen fails the result check first,
            // so GetStringExtra is never reached for it, and the list stays unchanged.
            if (requestCode == RequestCode && resultCode == Result.Ok
                && JsonSerializer.TryDeserialize(data.GetStringExtra(SchoolShiftExtra), true, out Shift shift))
            {
                ViewModel.InsertSchoolShift(shift);
            }
        }

        private void ShiftsListViewLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // Each row of the list is one day, so the clicked row position doubles as the day
            // index; the redraw then shows that row in edit mode.
            _shiftsAdapter.DayIndexToEdit = e.Position;
            _shiftsAdapter.NotifyDataSetChanged();
        }

        private void SchoolScheduleShiftsMutationCompleted(object sender, EventArgs e)
        {
            _shiftsAdapter.NotifyDataSetChanged();
        }

        #endregion

        #region Registration

        private void CanRegisterChanged(object sender, EventArgs e)
        {
            _registerButton.Enabled = ViewModel.CanRegister;
        }

        /// <summary>
        /// The patterns received here are serialized as JSON for the caller under the shared
        /// exchange key.
        /// </summary>
        private void RegistrationCompleted(object sender, IList<Pattern> patterns)
        {
            using (var resultIntent = new Intent())
            {
                resultIntent.PutExtra(DataExchangeConstants.SerializedSchoolPatterns, JsonSerializer.Serialize(patterns));

                // SetResult must come before Finish so that the caller's OnActivityResult receives
                // Ok together with the data.
                SetResult(Result.Ok, resultIntent);

                Finish();
            }
        }

        #endregion
    }
}
