/*
 * View model for the employee's availability overview. It loads the list from the availability
 * service, maps the contract objects to app entities with AutoMapper, and keeps them in
 * WeekAvailabilities. It then raises SelectedAvailabilitySet followed by
 * GetAvailabilityOverviewCompleted. Deleting an entry returns the server's updated list through
 * RegistrationCompleted. Busy state, employee checks and result checks come from the base
 * AvailabilityModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability
{
    using Availability = DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability.Availability;

    public class AvailabilityOverviewViewModel : AvailabilityModel
    {
        private readonly AvailabilityService _availabilityService;

        /// <summary>
        /// Holds the loaded list; it is reassigned on each successful load and refilled in place by
        /// SetAvailabilities.
        /// </summary>
        public WeekAvailabilities WeekAvailabilities { get; }

        public AvailabilityOverviewViewModel()
        {
            WeekAvailabilities = new WeekAvailabilities();
            // The service is created once with the access token held when the view model is built.
            _availabilityService = new AvailabilityService(UserAccount.AccessToken);
        }

        protected virtual void OnSelectedAvailabilitySet()
        {
            SelectedAvailabilitySet?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnGetAvailabilityOverviewCompleted()
        {
            GetAvailabilityOverviewCompleted?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectedAvailabilitySet;
        public event EventHandler GetAvailabilityOverviewCompleted;

        /// <summary>
        /// Runs as async void, so callers cannot await it and learn of completion through the two
        /// events.
        /// </summary>
        public async void GetAvailabilityOverview()
        {
            IsBusy = true;
            // The shown availability is emptied before the request, so a failed or rejected load
            // leaves an empty list rather than stale entries.
            ResetAvailabilities();

            if (!ValidateEmployee())
            {
                // The coded error raised by ValidateEmployee has cleared IsBusy.
                return;
            }

            var availabilityResult = await _availabilityService.GetEmployeeAvailability(PublicationUrl, EmployeeId.Value);

            if (ValidateResult(availabilityResult))
            {
                // The mapped result is stored before SetAvailability is called, so handlers of the
                // events raised next see the new list.
                WeekAvailabilities.Availabilities = Mapper.Map<IEnumerable<EmployeeAvailability>, List<Availability>>(availabilityResult.Value.ToList());
                SetAvailability(WeekAvailabilities.Availabilities);
                LoadAvailabilities();
            }

            // Cleared here whether or not ValidateResult accepted the result.
            IsBusy = false;
        }

        private void ResetAvailabilities()
        {
            SetAvailability(Enumerable.Empty<Availability>().ToList());
        }

        private void LoadAvailabilities()
        {
            // SelectedAvailabilitySet is raised before GetAvailabilityOverviewCompleted; handlers
            // relying on that order must keep it.
            OnSelectedAvailabilitySet();
            OnGetAvailabilityOverviewCompleted();
        }

        /// <summary>
        /// Throws on null. Otherwise the stored list is refilled ascending by Start, so entries
        /// passed out of order come back sorted.
        /// </summary>
        public void SetAvailabilities(IList<Availability> availabilities)
        {
            if (availabilities == null)
            {
                throw new ArgumentNullException(nameof(availabilities));
            }
            WeekAvailabilities.Availabilities.Clear();
            WeekAvailabilities.Availabilities.AddRange(availabilities.OrderBy(r => r.Start));
            SetAvailability(WeekAvailabilities.Availabilities);
        }

        public event EventHandler<IList<Availability>> RegistrationCompleted;

        protected virtual void OnRegistrationCompleted(IList<Availability> registeredAvailabilities)
        {
            RegistrationCompleted?.Invoke(this, registeredAvailabilities);
        }

        /// <summary>
        /// Runs as async void. The availability is dereferenced only after ValidateEmployee
        /// succeeds, and IsBusy is cleared on every path.
        /// </summary>
        public async void DeleteAvailability(Availability availability)
        {
            IsBusy = true;
            if (ValidateEmployee())
            {
                var availabilityResult = await _availabilityService.DeleteEmployeeAvailability(PublicationUrl, EmployeeId.Value, availability.Id);

                if (ValidateResult(availabilityResult))
                {
                    // The delete call returns the remaining availabilities, which are handed to
                    // RegistrationCompleted; a null mapping skips that event.
                    var availabilities = Mapper.Map<IEnumerable<EmployeeAvailability>, IList<Availability>>(availabilityResult.Value);

                    if (availabilities != null)
                    {
                        OnRegistrationCompleted(availabilities);
                    }
                    // Raised even when the mapping was null, as long as the result passed
                    // validation.
                    OnSelectedAvailabilitySet();
                }
            }
            IsBusy = false;
        }
    }
}
