/*
 * Loads an employee's Freizeit entries from the Freizeit service, keeps them sorted by date and
 * start in FreizeitList, and passes them on to the base model. GetFreizeitOverview clears the list
 * first, then fetches, maps, sorts and stores the reply, and raises SelectedFreizeitSet followed
 * by GetFreizeitOverviewCompleted. DeleteFreizeit removes one entry on the server and reports the
 * mapped reply through RegistrationCompleted, without changing FreizeitList itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit
{
	public class FreizeitOverviewViewModel : FreizeitModel
	{
		private readonly FreizeitService _freizeitService;

		public FreizeitOverviewViewModel()
		{
			FreizeitList = new List<Entities.Freizeit.Freizeit>();
			_freizeitService = new FreizeitService(UserAccount.AccessToken);
		}

		protected virtual void OnSelectedFreizeitSet()
		{
			var handler = SelectedFreizeitSet;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnGetFreizeitOverviewCompleted()
		{
			var handler = GetFreizeitOverviewCompleted;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public event EventHandler SelectedFreizeitSet;
		public event EventHandler GetFreizeitOverviewCompleted;

		public async void GetFreizeitOverview()
		{
			IsBusy = true;

			// Clearing comes before the employee check, so a failed check or an invalid result
			// leaves an empty list rather than the previous one.
			ResetFreizeit();
			// The coded error raised by ValidateEmployee has cleared IsBusy.
			if (!ValidateEmployee()) return;

			var result =
				await
					_freizeitService.GetEmployeeFreizeit(PublicationUrl, (long)EmployeeId);

			if (ValidateResult(result))
			{
				// The mapped list is assigned here and then replaced by a sorted copy in
				// SetFreizeit.
				FreizeitList = Mapper.Map<IEnumerable<EmployeeFreizeit>, List<Entities.Freizeit.Freizeit>>(result.Value);

				SetFreizeit(FreizeitList);
				// SelectedFreizeitSet fires before GetFreizeitOverviewCompleted, and handlers of
				// either see the sorted list.
				LoadFreizeitList();
			}

			IsBusy = false;
		}

		private void ResetFreizeit()
		{
			SetFreizeit(Enumerable.Empty<Entities.Freizeit.Freizeit>().ToList());
		}

		private void LoadFreizeitList()
		{
			OnSelectedFreizeitSet();
			OnGetFreizeitOverviewCompleted();
		}

		/// <summary>
		/// Rejects null with ArgumentNullException; entries on the same Date are ordered by Start,
		/// e.g. 14:00 and 09:00 on one day end up with 09:00 first.
		/// </summary>
		public void SetFreizeit(IList<Entities.Freizeit.Freizeit> freizeitList)
		{
			if (freizeitList == null) throw new ArgumentNullException("freizeitList");

			FreizeitList = freizeitList.OrderBy(r => r.Date)
						.ThenBy(r => r.Start)
						.ToList();

			base.SetFreizeit(FreizeitList);
		}


		public event EventHandler<IList<Entities.Freizeit.Freizeit>> RegistrationCompleted;
		protected virtual void OnRegistrationCompleted(IList<Entities.Freizeit.Freizeit> registeredFreizeit)
		{
			var handler = RegistrationCompleted;
			if (handler != null) handler(this, registeredFreizeit);
		}

		public async void DeleteFreizeit(Entities.Freizeit.Freizeit freizeit)
		{
			IsBusy = true;

			if (ValidateEmployee())
			{
				var result =
					await
						_freizeitService.DeleteFreizeit(PublicationUrl, (long)EmployeeId, freizeit.Id);

				if (ValidateResult(result))
				{
					var registeredFreizeit = Mapper.Map<IEnumerable<EmployeeFreizeit>, IList<Entities.Freizeit.Freizeit>>(result.Value);

					if (registeredFreizeit != null)
					{
						OnRegistrationCompleted(registeredFreizeit);
					}

					// Raised after any valid result, even when the mapped list is null and
					// RegistrationCompleted is skipped.
					OnSelectedFreizeitSet();
				}
			}

			IsBusy = false;
		}
	}
}
