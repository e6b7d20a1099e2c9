/*
 * Event data carrying one Freizeit entry, for handlers that are asked to insert it.
 */
using System;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit
{
    public class FreizeitInsertRequestEventArgs : EventArgs
    {
        public Entities.Freizeit.Freizeit Freizeit { get; set; }
    }
}
