/*
 * Binds an array of Freizeit entries to rows that show a time span and a date, both taken from the
 * entity's own display methods. An entry running from 00:00 to 23:59 shows the AllDayLong string
 * instead of its times. JustifyListViewHeightBasedOnChildren sets the ListView's height to the sum
 * of all measured rows plus the dividers between them.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit;
using System;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class FreizeitOverviewAdapter : ArrayAdapter<Freizeit>
    {
        readonly Context _context;
        readonly Freizeit[] _objects;

        public EventHandler<FreizeitEventArgs> ItemTapped;

        public override int Count
        {
            get
            {
                return _objects.Length;
            }
        }

        public override long GetItemId(int position)
        {
            // Ids come from each entity's Id, so they follow the entry rather than its position in
            // the list.
            return _objects[position].Id;
        }

        public FreizeitOverviewAdapter(Context context, int textViewResourceId, Freizeit[] objects) : base(context, textViewResourceId, objects)
        {
            _context = context;
            _objects = objects;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // Both texts are overwritten on every bind, so a recycled row keeps nothing from the
            // entry it showed before.
            View view = convertView ?? inflater.Inflate(Resource.Layout.WorktimeOverviewHolder, parent, false);
            TextView timespanDisplayText = view.FindViewById<TextView>(Resource.Id.txtTimeSpan);
            TextView dateDisplayText = view.FindViewById<TextView>(Resource.Id.txtDate);
            // TimeSpan.FromHours(0) equals TimeSpan.Zero. Start 00:00 with End exactly 23:59:00
            // gives the AllDayLong text, while End 23:58 falls through to GetTimeSpanDisplayText.
            timespanDisplayText.Text = (_objects[position].Start == TimeSpan.FromHours(0) && _objects[position].End == new TimeSpan(23, 59, 0) ? _context.Resources.GetString(Resource.String.AllDayLong) : _objects[position].GetTimeSpanDisplayText());
            dateDisplayText.Text = _objects[position].GetDateDisplayText();
            return view;
        }

        public void JustifyListViewHeightBasedOnChildren(ListView listView)
        {
            var va = listView as ViewGroup;
            int totalHeight = 0;

            for (int i = 0; i < Count; i++)
            {
                // Measure(0, 0) asks for an unspecified size, so each freshly built row reports
                // its natural height; three 80 px rows with 1 px dividers give 240 + 2 = 242 px.
                View listItem = GetView(i, null, va);
                listItem.Measure(0, 0);
                totalHeight += listItem.MeasuredHeight;
            }

            var par = listView.LayoutParameters;
            par.Height = totalHeight + (listView.DividerHeight * (Count - 1));
            listView.LayoutParameters = par;
            listView.RequestLayout();
        }
    }

    public class FreizeitEventArgs : EventArgs
    {
        // Variables
        private Freizeit freizeit;

        // Constructor
        public FreizeitEventArgs(Freizeit freizeit)
        {
            this.freizeit = freizeit;
        }

        public Freizeit Freizeit
        {
            get { return freizeit; }
            set { freizeit = value; }
        }
    }
}
