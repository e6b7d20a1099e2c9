/*
 * Dialog fragment that opens a 24-hour TimePickerDialog at SelectedTime. When the user sets a
 * time, it clamps it to MinTime and MaxTime and rounds its minutes to the SupportedMinuteIntervals
 * step, earlier or later as the TimeRoundingBehavior given to the constructor says.
 * SelectedTimeChanged fires only when SelectedTime really changes. Assigning SelectedTime directly
 * applies no clamping or rounding; only OnTimeSet does.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using System;
using Android.OS;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model;
namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Common
{
    public class IntervalTimePicker : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public EventHandler SelectedTimeChanged;

        TimeSpan _selectedTime;
        readonly TimeRoundingBehavior _timeRoundingBehavior;

        public IntervalTimePicker(TimeSpan selectedTime, TimeRoundingBehavior timeRoundingBehavior)
        {
            MinTime = TimeSpan.Zero;
            // A non-zero start time calls OnSelectedTimeChanged here, but no handler can be
            // attached yet, and the null-conditional invoke makes that a no-op.
            SelectedTime = selectedTime;
            MaxTime = new TimeSpan(23, 45, 0);
            _timeRoundingBehavior = timeRoundingBehavior;
        }

        public TimeSpan MinTime { get; set; }

        public TimeSpan MaxTime { get; set; }

        public TimeSpan SelectedTime
        {
            get => _selectedTime;
            set
            {
                // Had not changed? Don't fire event
                if (_selectedTime != value)
                {
                    _selectedTime = value;
                    OnSelectedTimeChanged();
                }
            }
        }

        protected virtual void OnSelectedTimeChanged()
        {
            SelectedTimeChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Called by the TimePickerDialog when the user confirms a time.
        /// </summary>
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            SelectedTime = CalculateTimeSpan(hourOfDay, minute);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new TimePickerDialog(Activity,
                                        Resource.Style.DalvoLioAndroidApp_DatePickerDialog,
                                        this,
                                        SelectedTime.Hours,
                                        SelectedTime.Minutes,
                                        true);

        }

        /// <summary>
        /// Clamping runs before rounding, so a clamped value is returned unrounded: 23:50 becomes
        /// MaxTime 23:45 directly. With a 15-minute step, 10:07 rounds to 10:00 for Earlier and to
        /// 10:15 for Later.
        /// </summary>
        TimeSpan CalculateTimeSpan(int hour, int minute)
        {
            TimeSpan selectedTimespan = new TimeSpan(hour, minute, 0);

            // are the hours from calendar lower than lowest available time?
            if (selectedTimespan < MinTime)
            {
                return MinTime;
            }
            //  are the hours from calendar higher than highest available time?
            if (selectedTimespan > MaxTime)
            {
                return MaxTime;
            }

            // calculate the rest of time when calendar's minutes are divided by 15 (because 15 is lowest interval in selection)
            int restMinutes = minute % ViewModelConstants.SupportedMinuteIntervals;

            // if the minutes are OK (divided by 15 with no rest), nothing is to do
            if (restMinutes != 0)
            {
                // Any other behavior value matches no case and leaves the minutes as picked.
                switch (_timeRoundingBehavior)
                {
                    case TimeRoundingBehavior.Earlier:
                        minute -= restMinutes;
                        break;
                    case TimeRoundingBehavior.Later:
                        int diffMinutes = ViewModelConstants.SupportedMinuteIntervals - restMinutes;
                        // Minutes may reach 60 here: 10:52 rounded Later gives new TimeSpan(10,
                        // 60, 0), which the TimeSpan constructor normalizes to 11:00.
                        minute += diffMinutes;
                        break;
                }
            }

            return new TimeSpan(hour, minute, 0);
        }
    }
}
