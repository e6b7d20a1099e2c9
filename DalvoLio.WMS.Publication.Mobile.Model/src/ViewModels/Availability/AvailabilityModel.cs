/*
 * Holds an employee's availability entries so that every weekday has at least one, sorted Monday
 * to Sunday and then by start time, with a lookup by day. Each way of replacing or adding entries
 * goes through RecomposeAvailabilitiesByDay, which pads, sorts and rebuilds AvailabilitiesByDay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability
{
	public abstract class AvailabilityModel : BaseViewModel
	{
		private List<Entities.Availability.Availability> _availabilities;
		public IEnumerable<Entities.Availability.Availability> Availabilities
		{
			get { return _availabilities; }
			set
			{
				// Copies the given sequence; a null value throws from ToList.
				_availabilities = value.ToList();
				RecomposeAvailabilitiesByDay();
			}
		}

		public ILookup<DayOfWeek, Entities.Availability.Availability> AvailabilitiesByDay { get; private set; }

		protected AvailabilityModel()
		{
			_availabilities = new List<Entities.Availability.Availability>();
			RecomposeAvailabilitiesByDay();
		}

		private void RecomposeAvailabilitiesByDay()
		{
			foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
			{
				if (!_availabilities.Any(p => p.Day == day))
				{
					// A day with no entry gets a 00:00–00:00 placeholder, so AvailabilitiesByDay
					// has all seven keys.
					_availabilities.Add(new Entities.Availability.Availability { Day = day, Start = TimeSpan.Zero, End = TimeSpan.Zero });
				}
			}

			// Sunday sorts last as 8; entries on the same day are ordered by Start.
			_availabilities = _availabilities
				.OrderBy(s => s.Day == DayOfWeek.Sunday ? 8 : (int)s.Day)
				.ThenBy(s => s.Start)
				.ToList();

			AvailabilitiesByDay = _availabilities.ToLookup(s => s.Day);
		}

		protected void AvailabilityAdd(Entities.Availability.Availability newAvailability)
		{
			if (newAvailability == null) throw new ArgumentNullException("newAvailability");

			_availabilities.Add(newAvailability);
			RecomposeAvailabilitiesByDay();
		}

		protected void SetAvailability(IEnumerable<Entities.Availability.Availability> availability)
		{
			if (availability == null) throw new ArgumentNullException("availability");

			_availabilities = availability.ToList();
			RecomposeAvailabilitiesByDay();
		}
	}
}
