/*
 * Event data that carries one availability entity, held in a settable Availability property.
 */
using System;
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability
{
	public class AvailabilityInsertRequestEventArgs : EventArgs
	{
		public Entities.Availability.Availability Availability { get; set; }
	}
}
