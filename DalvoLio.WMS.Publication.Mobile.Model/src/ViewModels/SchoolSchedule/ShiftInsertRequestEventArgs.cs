/*
 * Carries the shift that a ShiftRegistrationViewModel asks its listeners to insert.
 */
using System;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule
{
    public class ShiftInsertRequestEventArgs : EventArgs
    {
        public Shift SchoolShift { get; set; }
    }
}
