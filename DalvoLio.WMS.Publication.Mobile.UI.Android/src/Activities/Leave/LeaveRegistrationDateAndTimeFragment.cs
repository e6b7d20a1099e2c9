/*
 * Lets the user pick a date and a time through Android dialogs and reports each change. Tapping
 * the date text opens a date picker, and its callback lands in OnDateSet. Tapping the time text
 * opens a reusable interval time picker, and its change event lands in TimePickerTimeChanged. Both
 * paths go through the SelectedDate and SelectedTime setters, which store only real changes,
 * update the matching text view and raise SelectedDateChanged or SelectedTimeChanged. OnCreateView
 * must run before any selection changes, because the change handlers write to the text views it
 * looks up.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    class LeaveRegistrationDateAndTimeFragment : Fragment, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener
    {
        public DateTime MinimumDate { get; set; }
        public TextView TextViewDate { get; private set; }
        public TextView TextViewTime { get; private set; }

        private DateTime _selectedDate;
        private TimeSpan _selectedTime;

        /// <summary>
        /// Created on the first tap on the time text and reused after that; released in
        /// OnDestroyView.
        /// </summary>
        private IntervalTimePicker _timePickerDialog;

        private readonly TimeRoundingBehavior _timeRoundingBehavior;

        /// <summary>
        /// Assigning the current value is a no-op, so no text update or event happens for it.
        /// </summary>
        public TimeSpan SelectedTime
        {
            get => _selectedTime;
            set
            {
                if (value != _selectedTime)
                {
                    _selectedTime = value;
                    OnSelectedTimeChanged();
                }
            }
        }

        /// <summary>
        /// Equal values and values earlier than MinimumDate are ignored; a rejected date leaves the
        /// stored date, the text view and the listeners untouched.
        /// </summary>
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (_selectedDate != value)
                {
                    if (value < MinimumDate)
                    {
                        return;
                    }

                    _selectedDate = value;
                    OnSelectedDateChanged();
                }
            }
        }

        /// <summary>
        /// MinimumDate is not set here, so the setter's lower bound stays at the DateTime default
        /// unless the caller assigns one.
        /// </summary>
        public LeaveRegistrationDateAndTimeFragment(TimeRoundingBehavior timeRoundingBehavior)
        {
            _timeRoundingBehavior = timeRoundingBehavior;
        }

        /// <summary>
        /// Sets the lower bound to today with the time part removed; the rounding behavior stays
        /// unset on this path.
        /// </summary>
        public LeaveRegistrationDateAndTimeFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            MinimumDate = DateTime.Now.Date;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (inflater == null) throw new ArgumentNullException(nameof(inflater));

            var view = inflater.Inflate(Resource.Layout.Leave_date_and_time_compose_fragment, container, attachToRoot: false);

            TextViewDate = view.FindViewById<TextView>(Resource.Id.textViewDate);
            TextViewTime = view.FindViewById<TextView>(Resource.Id.textViewTime);

            // Click handlers are attached only when both views are found, so a layout missing
            // either view leaves both texts without a handler.
            if (TextViewDate != null && TextViewTime != null)
            {
                TextViewDate.Click += ShowDateDialog;
                TextViewTime.Click += ShowTimeDialog;
            }

            return view;
        }

        public event EventHandler<DateTime> SelectedDateChanged;
        public event EventHandler<TimeSpan> SelectedTimeChanged;

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The picker counts months from 0, so a picker month of 0 becomes month 1 here; the
            // result has no time part.
            SelectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Seconds are always zero.
            SelectedTime = new TimeSpan(hourOfDay, minute, 0);
        }

        protected virtual void OnSelectedTimeChanged()
        {
            // Both parts are zero-padded with the invariant culture, so 9 hours and 5 minutes
            // shows as 09:05.
            TextViewTime.Text = string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", SelectedTime.Hours, SelectedTime.Minutes);
            SelectedTimeChanged?.Invoke(this, SelectedTime);
        }

        protected virtual void OnSelectedDateChanged()
        {
            // The pattern comes from a string resource, while month and day names follow the
            // current culture.
            TextViewDate.Text = _selectedDate.ToString(Resources.GetString(Resource.String.main_date_format), CultureInfo.CurrentCulture);
            SelectedDateChanged?.Invoke(this, SelectedDate);
        }

        protected void ShowDateDialog(object sender, EventArgs e)
        {
            using (var datePickerDialog = new DatePickerDialog(Activity, Resource.Style.SpinnerDatePicker, this, SelectedDate.Year,
                _selectedDate.GetMonth(), _selectedDate.Day))
            {
                // Earlier days are disabled in the picker, and the SelectedDate setter still
                // rejects them on its own.
                datePickerDialog.DatePicker.MinDate = MinimumDate.GetEpochMilliseconds();
                datePickerDialog.ShowWithDalvoLioDefaults();
            }
        }

        protected void ShowTimeDialog(object sender, EventArgs e)
        {
            // Pushes the current value into the existing picker so it opens on SelectedTime rather
            // than on whatever it held last.
            if (_timePickerDialog != null)
            {
                _timePickerDialog.SelectedTime = SelectedTime;
                _timePickerDialog.Show(FragmentManager, null);
            }
            else
            {
                _timePickerDialog = new IntervalTimePicker(SelectedTime, _timeRoundingBehavior);
                _timePickerDialog.SelectedTimeChanged += TimePickerTimeChanged;

                _timePickerDialog.Show(FragmentManager, null);
            }
        }

        private void TimePickerTimeChanged(object sender, EventArgs e)
        {
            // Going through the property keeps the no-change check and the event raising in one
            // place.
            SelectedTime = _timePickerDialog.SelectedTime;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Unhooks before disposing so the released picker cannot call back into this fragment,
            // and clears the field so the next tap builds a new picker.
            if (_timePickerDialog != null)
            {
                _timePickerDialog.SelectedTimeChanged -= TimePickerTimeChanged;
                _timePickerDialog.Dispose();
                _timePickerDialog = null;
            }
        }
    }
}
