/*
 * Holds a list of Freizeit entries kept sorted by date and then by start time; replacing or adding
 * entries re-sorts the list afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit
{
    public abstract class FreizeitModel : BaseViewModel
    {
        private List<Entities.Freizeit.Freizeit> _freizeitList;
        public IList<Entities.Freizeit.Freizeit> FreizeitList { get { return _freizeitList; }
            // ToList copies the incoming sequence, so sorting never reorders the caller's
            // collection; a null value throws ArgumentNullException.
            set{ _freizeitList = value.ToList(); OrderFreizeit(); }
        }

        protected FreizeitModel()
        {
            _freizeitList = new List<Entities.Freizeit.Freizeit>();
            OrderFreizeit();
        }

        private void OrderFreizeit()
        {
            // OrderBy is stable, so entries with the same date and start keep their insertion
            // order. A new list is assigned each time.
            _freizeitList = _freizeitList.OrderBy(s => s.Date).ThenBy(s => s.Start).ToList();
        }

        protected void FreizeitAdd(Entities.Freizeit.Freizeit newFreizeit)
        {
            if (newFreizeit == null) throw new ArgumentNullException("newFreizeit");

            _freizeitList.Add(newFreizeit);

            OrderFreizeit();
        }

        protected void SetFreizeit(IEnumerable<Entities.Freizeit.Freizeit> freizeitList)
        {
            if (freizeitList == null) throw new ArgumentNullException("freizeitList");
            _freizeitList = freizeitList.ToList();

            OrderFreizeit();
        }
    }
}
