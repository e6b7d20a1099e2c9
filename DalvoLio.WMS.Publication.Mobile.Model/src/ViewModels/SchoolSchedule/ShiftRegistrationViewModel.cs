/*
 * Edits one school shift (day, start, end) and, once it passes an overlap check, hands it to
 * ShiftInsertRequest listeners instead of storing it. Changing StartTime recomputes MinimumEndTime
 * and moves EndTime only when the end is not after the start. The overlap check reads
 * SchoolScheduleShiftByDay, which this class never fills, so it must be assigned before
 * PerformRequestShiftInsert is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule
{
    public class ShiftRegistrationViewModel : BaseViewModel
    {
        public event EventHandler StartTimeChanged;
        protected void OnStartTimeChanged()
        {
            EventHandler handler = StartTimeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private TimeSpan _startTime;

        public event EventHandler EndTimeChanged;
        protected void OnEndTimeChanged()
        {
            EventHandler handler = EndTimeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }


        public event EventHandler RegistrationDayChanged;
        protected void OnRegistrationDayChanged()
        {
            EventHandler handler = RegistrationDayChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler MinimumEndTimeChanged;

        protected void OnMinimumEndTimeChanged()
        {
            EventHandler handler = MinimumEndTimeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler<ShiftInsertRequestEventArgs> ShiftInsertRequest;
        protected void OnShiftInsertRequest(Shift shiftToInsert)
        {
            var handler = ShiftInsertRequest;
            if (handler != null)
                handler(this, new ShiftInsertRequestEventArgs { SchoolShift = shiftToInsert });
        }

        private TimeSpan _minimumEndTime;
        private TimeSpan _endTime;
        private DayOfWeek _registrationDay;

        public DayOfWeek RegistrationDay
        {
            get { return _registrationDay; }
            set
            {
                if (_registrationDay != value)
                {
                    _registrationDay = value;
                    OnRegistrationDayChanged();
                }
            }
        }


        public TimeSpan EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnEndTimeChanged();
                }
            }
        }

        public TimeSpan StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnStartTimeChanged();

                    CalculateEndTime();
                }
            }
        }

        public TimeSpan MinimumEndTime
        {
            get { return _minimumEndTime; }
            set
            {
                if (_minimumEndTime != value)
                {
                    _minimumEndTime = value;
                    OnMinimumEndTimeChanged();
                }
            }
        }

        public IList<DayOfWeek> Weekdays { get; private set; }
        public ILookup<DayOfWeek, Shift> SchoolScheduleShiftByDay { get; set; }

        /// <summary>
        /// Exposed bounds only; no setter here clamps to them.
        /// </summary>
        public TimeSpan MaxStartTime { get; private set; }

        public TimeSpan MinStartTime { get; private set; }
        public TimeSpan MaxEndTime { get; private set; }

        public ShiftRegistrationViewModel()
        {
            // Sorted with Sunday mapped to 8, so the list runs Monday to Saturday and then Sunday,
            // the same order SchoolScheduleModel uses for shifts.
            Weekdays = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().OrderBy(s => s == DayOfWeek.Sunday ? 8 : (int)s).ToList();
            Reset();
        }

        public void Reset()
        {
            // In the constructor the start changes from zero, so CalculateEndTime runs and sets
            // EndTime to MinimumEndTime before the next line overrides it with 10:00.
            StartTime = TimeSpan.FromHours(8);
            EndTime = TimeSpan.FromHours(10);
            RegistrationDay = DayOfWeek.Monday;

            MaxStartTime = new TimeSpan(23, 30, 00);
            MaxEndTime = new TimeSpan(23, 45, 00);

            MinStartTime = TimeSpan.Zero;
            // Set explicitly because a repeated Reset finds the start already at 08:00, so the
            // StartTime setter does nothing and skips the recalculation.
            MinimumEndTime = _startTime.Add(new TimeSpan(00, ViewModelConstants.SupportedMinuteIntervals, 00));
        }


        /// <summary>
        /// Returns false after raising the coded error when the shift overlaps; on success the
        /// shift only reaches listeners, so adding it to a schedule is up to them.
        /// </summary>
        public bool PerformRequestShiftInsert()
        {
            var success = ValidateOverlap();

            if (success)
            {
                var newShift = new Shift
                {
                    Start = StartTime,
                    End = EndTime,
                    Day = RegistrationDay
                };

                OnShiftInsertRequest(newShift);
            }

            return success;
        }

        private bool ValidateOverlap()
        {
            // Intervals are treated as half-open: an existing 08:00–10:00 shift and a new
            // 10:00–12:00 shift do not overlap because 10:00 < 10:00 is false. A day with no
            // shifts gives an empty sequence and passes.
            var overlappingShift = SchoolScheduleShiftByDay[RegistrationDay].Any(shift => StartTime < shift.End && shift.Start < EndTime);

            if (overlappingShift)
            {
                RaiseCodedError(Networking.ErrorConstants.OverlappingSchoolShiftWithinDay);

                return false;
            }

            return true;
        }
        #region CalculateTimes

        private void CalculateEndTime()
        {
            CalculateMinimumTime();
            // Only an end at or before the start is replaced; an end already after the start is
            // kept even if it is earlier than MinimumEndTime. Example with a 15-minute interval:
            // start 09:00 and end 09:00 becomes 09:15, while an end of 09:05 stays.
            if (EndTime <= StartTime)
            {
                EndTime = MinimumEndTime;
            }
        }

        private void CalculateMinimumTime()
        {
            MinimumEndTime = StartTime.Add(new TimeSpan(00, ViewModelConstants.SupportedMinuteIntervals, 00));
        }
        #endregion
    }

}
