/*
 * Keeps the school shifts sorted from Monday to Sunday and by start time, and rebuilds the per-day
 * lookup after every add, remove or replace. Derived classes change the list only through these
 * methods, so SchoolShiftsByDay is rebuilt whenever it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule
{
    public abstract class SchoolScheduleModel : BaseViewModel
    {
        public ILookup<DayOfWeek, Shift> SchoolShiftsByDay { get; private set; }

        private List<Shift> _schoolShifts;

        protected IEnumerable<Shift> SchoolShifts { get { return _schoolShifts; } }

        protected SchoolScheduleModel()
        {
            _schoolShifts = new List<Shift>();

            RecomposeSchoolScheduleShiftsByDay();
        }

        private void RecomposeSchoolScheduleShiftsByDay()
        {
            // DayOfWeek numbers Sunday 0 and Monday 1; mapping Sunday to 8 moves it after Saturday
            // (6), giving a Monday-first week.
            _schoolShifts =
                _schoolShifts
                    .OrderBy(s => s.Day == DayOfWeek.Sunday ? 8 : (int)s.Day)
                    .ThenBy(s => s.Start)
                    .ToList();

            // A new lookup object each time; a day with no shifts yields an empty sequence rather
            // than throwing.
            SchoolShiftsByDay = _schoolShifts.ToLookup(s => s.Day);
        }

        protected void AddSchoolShift(Shift newShift)
        {
            if (newShift == null) throw new ArgumentNullException("newShift");

            _schoolShifts.Add(newShift);

            RecomposeSchoolScheduleShiftsByDay();
        }

        protected void DeleteShift(Shift shiftToDelete)
        {
            if (shiftToDelete == null) throw new ArgumentNullException("shiftToDelete");
            // List.Remove drops only the first element equal to the argument and does nothing if
            // none matches.
            _schoolShifts.Remove(shiftToDelete);

            RecomposeSchoolScheduleShiftsByDay();
        }

        // ReSharper disable once UnusedMember.Global
        protected void SetSchoolScheduleShift(IEnumerable<Shift> schoolScheduleShift)
        {
            if (schoolScheduleShift == null) throw new ArgumentNullException("schoolScheduleShift");
            _schoolShifts = schoolScheduleShift.ToList();

            RecomposeSchoolScheduleShiftsByDay();
        }
    }
}
