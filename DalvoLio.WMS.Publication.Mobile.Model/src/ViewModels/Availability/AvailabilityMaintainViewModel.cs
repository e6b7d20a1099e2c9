/*
 * Edits one weekly availability entry, a day with a start and end time, and sends additions,
 * updates, deletions and merges to the availability service. StartTime, EndTime and
 * RegistrationDay read and write straight through to the current Availability entity, and each
 * raises its own change event only when the value really changes. Setting StartTime recomputes
 * MinimumEndTime and pushes EndTime up to it when needed. Each server call is an async void
 * method, so callers learn the outcome only through RegistrationCompleted, which carries the list
 * mapped from the service reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability
{
	public class AvailabilityMaintainViewModel : AvailabilityModel
	{
		private readonly AvailabilityService _availabilityService;

		/// <summary>
		/// Backing entity for the time and day properties; AllDay and MinimumEndTime live only in
		/// this view model, not in the entity.
		/// </summary>
		private Entities.Availability.Availability _availability;
		private TimeSpan _minimumEndTime;
		private bool _allDay;

		public AvailabilityMaintainViewModel()
		{
			// Must come before Reset, because Reset writes through the time and day properties
			// into this entity and would throw on a null one.
			Availability = new Entities.Availability.Availability();
			_availabilityService = new AvailabilityService(UserAccount.AccessToken);
			// Puts Monday first and Sunday last: Sunday is given 8, while Monday to Saturday keep
			// their enum values 1 to 6.
			Weekdays = Enum.GetValues(typeof(DayOfWeek))
						   .Cast<DayOfWeek>()
						   .OrderBy(s => s == DayOfWeek.Sunday ? 8 : (int)s)
						   .ToList();

			Reset();
		}

		public event EventHandler StartTimeChanged;
		public event EventHandler EndTimeChanged;
		public event EventHandler RegistrationDayChanged;
		public event EventHandler MinimumEndTimeChanged;
		public event EventHandler AllDayChanged;

		public Entities.Availability.Availability Availability
		{
			get { return _availability; }
			// Replacing the entity raises no start, end or day events; only MinimumEndTime is
			// recomputed from the new entity's start, and it raises MinimumEndTimeChanged if the
			// value differs.
			set
			{
				_availability = value;
				CalculateMinimumEndTime();
			}

		}
		public IList<DayOfWeek> Weekdays { get; private set; }

		/// <summary>
		/// Fixed limits set in Reset: a start from 00:00 to 23:30 and an end up to 23:45.
		/// </summary>
		public TimeSpan MaxStartTime { get; private set; }

		public TimeSpan MinStartTime { get; private set; }

		public TimeSpan MaxEndTime { get; private set; }

		public event EventHandler<IList<Entities.Availability.Availability>> RegistrationCompleted;

		public DayOfWeek RegistrationDay
		{
			get { return Availability.Day; }
			set
			{
				if (Availability.Day != value)
				{
					Availability.Day = value;
					OnRegistrationDayChanged();
				}
			}
		}

		public bool AllDay
		{
			get { return _allDay; }
			set
			{
				if (_allDay != value)
				{
					_allDay = value;
					OnAllDayChanged();
				}
			}
		}

		public TimeSpan EndTime
		{
			get { return Availability.End; }
			set
			{
				if (Availability.End != value)
				{
					Availability.End = value;
					OnEndTimeChanged();
				}
			}
		}

		public TimeSpan StartTime
		{
			get { return Availability.Start; }
			set
			{
				if (Availability.Start != value)
				{
					// Order matters: StartTimeChanged fires while EndTime still holds its old
					// value, and CalculateEndTime may then move EndTime, raising EndTimeChanged as
					// a second event.
					Availability.Start = value;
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

		protected void OnStartTimeChanged()
		{
			if (StartTimeChanged != null) StartTimeChanged(this, EventArgs.Empty);
		}

		protected void OnRegistrationDayChanged()
		{
			if (RegistrationDayChanged != null) RegistrationDayChanged(this, EventArgs.Empty);
		}

		protected void OnEndTimeChanged()
		{
			if (EndTimeChanged != null) EndTimeChanged(this, EventArgs.Empty);
		}

		protected void OnMinimumEndTimeChanged()
		{
			if (MinimumEndTimeChanged != null) MinimumEndTimeChanged(this, EventArgs.Empty);
		}

		protected virtual void OnRegistrationCompleted(IList<Entities.Availability.Availability> registeredAvailabilities)
		{
			if (RegistrationCompleted != null) RegistrationCompleted(this, registeredAvailabilities);
		}

		public void Reset()
		{
			// Start is set before end, so if CalculateEndTime runs here and moves the old end, the
			// 23:45 default written next still wins.
			StartTime = TimeSpan.Zero;
			EndTime = new TimeSpan(23, 45, 0);
			RegistrationDay = DayOfWeek.Monday;
			MaxStartTime = new TimeSpan(23, 30, 0);
			MaxEndTime = new TimeSpan(23, 45, 0);
			MinStartTime = TimeSpan.Zero;
			// Set explicitly because the StartTime setter does nothing when the entity's start is
			// already zero, so CalculateEndTime may not have run.
			MinimumEndTime = Availability.Start.Add(new TimeSpan(0, ViewModelConstants.SupportedMinuteIntervals, 0));
			AllDay = false;
		}

		private void CalculateEndTime()
		{
			CalculateMinimumEndTime();
			// The end time is moved only when it is less than 15 minutes after the start, e.g.
			// start 10:00 and end 10:05 give end 10:15; an end of 11:00 is kept.
			if (EndTime < MinimumEndTime)
			{
				EndTime = MinimumEndTime;
			}
		}

		/// <summary>
		/// Called by the Availability setter and by CalculateEndTime; the minimum is the start plus
		/// ViewModelConstants.SupportedMinuteIntervals minutes.
		/// </summary>
		public void CalculateMinimumEndTime()
		{
			MinimumEndTime = StartTime.Add(new TimeSpan(0, ViewModelConstants.SupportedMinuteIntervals, 0));
		}

		protected virtual void OnAllDayChanged()
		{
			if (AllDayChanged != null) AllDayChanged(this, EventArgs.Empty);
		}

		public async void DeleteAvailability(Entities.Availability.Availability availability)
		{
			IsBusy = true;

			// Only the entry's Id is sent; the reply's list, when it maps to non-null, goes to
			// RegistrationCompleted.
			if (ValidateEmployee())
			{
				var result =
					await
						_availabilityService.DeleteEmployeeAvailability(PublicationUrl, (long)EmployeeId, availability.Id);

				if (ValidateResult(result))
				{
					var registeredAvailabilities = Mapper.Map<IEnumerable<EmployeeAvailability>, IList<Entities.Availability.Availability>>(result.Value);

					if (registeredAvailabilities != null)
					{
						OnRegistrationCompleted(registeredAvailabilities);
					}
				}
			}

			IsBusy = false;
		}

		/// <summary>
		/// Needs at least one entry: with an empty list nothing is deleted and First() throws
		/// InvalidOperationException.
		/// </summary>
		public async void MergeAvailabilities(List<Entities.Availability.Availability> availabilities)
		{
			IsBusy = true;

			if (ValidateEmployee())
			{
				// The first entry is kept and updated; every later entry is deleted, and a failed
				// delete stops the merge with its error.
				var idsToDelete = availabilities.Select(a => a.Id).Skip(1);
				foreach (var id in idsToDelete)
				{
					if (!ValidateResult(await _availabilityService.DeleteEmployeeAvailability(PublicationUrl, (long)EmployeeId, id)))
						return;
				}

				// Mapped before the edited entry is appended, so the update keeps the first
				// entry's identity.
				var newAvailability = Mapper.Map<Entities.Availability.Availability, EmployeeAvailability>(availabilities.First());

				// Appends the edited Availability to the caller's own list, which therefore
				// changes, so the merged span covers it too; e.g. 09:00–11:00, 10:00–12:00 and an
				// edited 08:30–09:30 give 08:30–12:00.
				availabilities.Add(Availability);
				newAvailability.StartTime = availabilities.Min(a => a.Start);
				newAvailability.EndTime = availabilities.Max(a => a.End);

				var result = await _availabilityService.UpdateEmployeeAvailability(PublicationUrl, (long)EmployeeId, newAvailability);

				if (ValidateResult(result))
				{
					var newAvailabilities = Mapper.Map<IEnumerable<EmployeeAvailability>, IList<Entities.Availability.Availability>>(result.Value);

					if (newAvailabilities != null)
					{
						OnRegistrationCompleted(newAvailabilities);
					}
				}
			}

			IsBusy = false;
		}

		public async void UpdateAvailability(Entities.Availability.Availability availability)
		{
			// Maps the given entity, not the edited Availability, and sends it as an update; a
			// non-null mapped reply goes to RegistrationCompleted.
			var availabilityToUpdate = Mapper.Map<Entities.Availability.Availability, EmployeeAvailability>(availability);

			var result =
				await
					_availabilityService.UpdateEmployeeAvailability(PublicationUrl,
						(long)EmployeeId, availabilityToUpdate);

			if (ValidateResult(result))
			{
				var registeredAvailabilities = Mapper.Map<IEnumerable<EmployeeAvailability>, IList<Entities.Availability.Availability>>(result.Value);

				if (registeredAvailabilities != null)
				{
					OnRegistrationCompleted(registeredAvailabilities);
				}
			}
		}

		public async void SaveNewAvailability()
		{
			IsBusy = true;

			if (ValidateEmployee())
			{
				// Sends the edited Availability; the view model's own entity is not replaced by
				// the reply.
				var availability = Mapper.Map<Entities.Availability.Availability, EmployeeAvailability>(Availability);

				var result =
					await
						_availabilityService.AddEmployeeAvailability(PublicationUrl,
							(long)EmployeeId, availability);

				if (ValidateResult(result))
				{
					var registeredAvailabilities = Mapper.Map<IEnumerable<EmployeeAvailability>, IList<Entities.Availability.Availability>>(result.Value);

					if (registeredAvailabilities != null)
					{
						OnRegistrationCompleted(registeredAvailabilities);
					}
				}
			}

			IsBusy = false;
		}
	}
}
