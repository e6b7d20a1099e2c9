/*
 * Lets the user choose a weekday and a start and end time for one shift, then returns that shift
 * as JSON to the registration screen that started it. The shifts already entered arrive as a JSON
 * extra and are grouped by day for the view model, which checks a new shift against them. The time
 * dialogs write straight to the view model, whose change events redraw the labels while the screen
 * is resumed. The insert button asks the view model to perform the insert, and only its
 * ShiftInsertRequest event closes the screen with a result.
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
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.SchoolSchedule
{
    /// <summary>
    /// Screen for entering one weekly shift (day, start, end); a shift that does not overlap the
    /// shifts already entered is returned to the registration screen.
    /// </summary>
    [Activity]
    public class SchoolScheduleShiftRegistrationActivity : BaseFragmentActivity<ShiftRegistrationViewModel>
    {
        private Spinner _daySpinner;
        private TextView _startTimeTextView;
        private TextView _endTimeTextView;
        private Button _insertButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_school_schedule_shift_registration);

            ViewModel = new ShiftRegistrationViewModel();

            // The list read here is the flattened list sent by AddShiftClick on the registration
            // screen.
            JsonSerializer.TryDeserialize(Intent.GetStringExtra(SchoolScheduleRegistrationActivity.SchoolShiftsExtra), true, out List<Shift> shifts);
            // Grouping by Day into a lookup lets the view model find one weekday's shifts in one
            // step; a day with no shifts yields an empty group.
            ViewModel.SchoolScheduleShiftByDay = shifts.ToLookup(shift => shift.Day);

            _daySpinner = FindViewById<Spinner>(Resource.Id.spinner_school_schedule_shift_day);
            _startTimeTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_shift_start);
            _endTimeTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_shift_end);
            _insertButton = FindViewById<Button>(Resource.Id.button_school_schedule_shift_insert);

            // Monday to Sunday, in the view model's order.
            var translatedDays = LocalizationHelper.GetLocalizedStrings<DayOfWeek>(this);
            _daySpinner.Adapter = new ArrayAdapter<string>(this, Resource.Layout.activity_school_schedule_spinner_item,
                ViewModel.Weekdays.Select(day => translatedDays[day]).ToArray());
            // The selected position maps back through the same Weekdays list that built the
            // labels, so position 0 is always Weekdays[0] and each label matches the day it
            // stores.
            _daySpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs args) =>
                ViewModel.RegistrationDay = ViewModel.Weekdays[args.Position];

            // The start rounds down and the end rounds up to the quarter hour.
            _startTimeTextView.Click += (object sender, EventArgs args) =>
                ShowTimeDialog(ViewModel.StartTime, TimeRoundingBehavior.Earlier, ViewModel.MinStartTime, ViewModel.MaxStartTime, time => ViewModel.StartTime = time);
            _endTimeTextView.Click += (object sender, EventArgs args) =>
                ShowTimeDialog(ViewModel.EndTime, TimeRoundingBehavior.Later, ViewModel.MinimumEndTime, ViewModel.MaxEndTime, time => ViewModel.EndTime = time);

            // On overlap the view model raises error 7, which the base class shows; nothing is
            // inserted.
            _insertButton.Click += (object sender, EventArgs args) => ViewModel.PerformRequestShiftInsert();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // One handler serves all three events and redraws both labels each time.
            ViewModel.StartTimeChanged += TimesChanged;
            ViewModel.EndTimeChanged += TimesChanged;
            ViewModel.MinimumEndTimeChanged += TimesChanged;
            ViewModel.ShiftInsertRequest += ShiftInsertRequest;

            // Drawn once on resume, because values set while the screen was paused raised events
            // with no listener.
            TimesChanged(null, null);
        }

        protected override void OnPause()
        {
            ViewModel.StartTimeChanged -= TimesChanged;
            ViewModel.EndTimeChanged -= TimesChanged;
            ViewModel.MinimumEndTimeChanged -= TimesChanged;
            ViewModel.ShiftInsertRequest -= ShiftInsertRequest;

            base.OnPause();
        }

        /// <summary>
        /// A new picker is built for every click. timeSet is the caller's setter for StartTime or
        /// EndTime, and it is called with the picker's SelectedTime each time the picker raises
        /// SelectedTimeChanged.
        /// </summary>
        private void ShowTimeDialog(TimeSpan selectedTime, TimeRoundingBehavior roundingBehavior, TimeSpan minTime, TimeSpan maxTime, Action<TimeSpan> timeSet)
        {
            var timePickerDialog = new IntervalTimePicker(selectedTime, roundingBehavior)
            {
                MinTime = minTime,
                MaxTime = maxTime
            };
            timePickerDialog.SelectedTimeChanged += (object sender, EventArgs args) => timeSet(timePickerDialog.SelectedTime);
            timePickerDialog.Show(FragmentManager, null);
        }

        private void TimesChanged(object sender, EventArgs e)
        {
            // Hours and minutes are padded to two digits with the invariant culture, so 9 hours 5
            // minutes becomes 09:05; that value is then placed into the localized label text.
            _startTimeTextView.Text = string.Format(CultureInfo.CurrentCulture, GetString(Resource.String.school_schedule_shift_start),
                string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", ViewModel.StartTime.Hours, ViewModel.StartTime.Minutes));
            _endTimeTextView.Text = string.Format(CultureInfo.CurrentCulture, GetString(Resource.String.school_schedule_shift_end),
                string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", ViewModel.EndTime.Hours, ViewModel.EndTime.Minutes));
        }

        /// <summary>
        /// The event carries the shift that the view model accepted; it goes back under
        /// SchoolShiftExtra, where OnActivityResult on the registration screen reads it.
        /// </summary>
        private void ShiftInsertRequest(object sender, ShiftInsertRequestEventArgs e)
        {
            using (var resultIntent = new Intent())
            {
                resultIntent.PutExtra(SchoolScheduleRegistrationActivity.SchoolShiftExtra, JsonSerializer.Serialize(e.SchoolShift));

                // SetResult must come before Finish so that the registration screen receives Ok
                // together with the shift.
                SetResult(Result.Ok, resultIntent);

                Finish();
            }
        }
    }
}
