/*
 * Pairs one weekday with its Availability entries in a settable holder that checks nothing.
 */
using System;

using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android
{
    public class DayAvailability
    {
        #region Properties

        public DayOfWeek Day { get; set; }
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public Availability[] Availabilities { get; set; }

        #endregion
    }
}
