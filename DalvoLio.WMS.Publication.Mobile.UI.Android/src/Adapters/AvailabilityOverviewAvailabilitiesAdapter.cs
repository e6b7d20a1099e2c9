/*
 * Binds an array of Availability slots to list rows, showing each slot's start and end as hh:mm,
 * or only a placeholder text when the slot runs from 00:00 to 23:59. A tap on a row or on its
 * clock icon calls ItemTapped with an AvailabilityEventArgs holding the slot that row shows at
 * that moment. JustifyListViewHeightBasedOnChildren builds and measures a fresh row for every
 * slot. It then sets the ListView's height to cover all of them plus the dividers between them.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;
using System;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class AvailabilityOverviewAvailabilitiesAdapter : ArrayAdapter<Availability>
    {
        readonly Context _context;
        /// <summary>
        /// Count and GetView index this array directly, by row position.
        /// </summary>
        readonly Availability[] _objects;

        /// <summary>
        /// A public delegate field rather than an event, so any caller can assign or replace it
        /// with = as well as add to it.
        /// </summary>
        public EventHandler<AvailabilityEventArgs> ItemTapped;

        public override int Count
        {
            get
            {
                return _objects.Length;
            }
        }

        /// <summary>
        /// Every row reports id 0; rows are told apart by position, which GetView stores in the
        /// row's tag.
        /// </summary>
        public override long GetItemId(int position)
        {
            return 0;
        }

        public AvailabilityOverviewAvailabilitiesAdapter(Context context, int textViewResourceId, Availability[] objects) : base(context, textViewResourceId, objects)
        {
            _context = context;
            _objects = objects;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // A recycled row is reused as is. A new one is inflated with the parent only for its
            // layout parameters, without being attached, since the list attaches it itself.
            View view = convertView ?? inflater.Inflate(Resource.Layout.WorktimeAvailabilityHolder, parent, false);
            TextView txtVonTimeSpan = view.FindViewById<TextView>(Resource.Id.txtVonTimeSpan);
            TextView txtBisTimeSpan = view.FindViewById<TextView>(Resource.Id.txtBisTimeSpan);
            TextView txtVonLabel = view.FindViewById<TextView>(Resource.Id.txtVonLabel);
            TextView txtUnkownDisplayText = view.FindViewById<TextView>(Resource.Id.txtUnkownDisplayText);
            ImageView imgClock = view.FindViewById<ImageView>(Resource.Id.imgClock);

            // A slot counts as all-day only when Start is exactly 00:00 and End exactly 23:59:00;
            // 00:00 to 23:58, or an End of 23:59:30, shows the times instead.
            if (_objects[position].Start == TimeSpan.Zero && _objects[position].End == new TimeSpan(23, 59, 0))
            {
                txtVonTimeSpan.Visibility = ViewStates.Gone;
                txtBisTimeSpan.Visibility = ViewStates.Gone;
                txtVonLabel.Visibility = ViewStates.Gone;
                txtUnkownDisplayText.Visibility = ViewStates.Visible;
            }
            else
            {
                // The time fields and the label are shown again, as a recycled row may last have
                // held an all-day slot.
                txtVonTimeSpan.Visibility = ViewStates.Visible;
                txtBisTimeSpan.Visibility = ViewStates.Visible;
                txtVonLabel.Visibility = ViewStates.Visible;
                txtUnkownDisplayText.Visibility = ViewStates.Gone;
                // The backslash escapes the colon in the custom TimeSpan format; a Start of 7
                // hours 5 minutes becomes "07:05".
                txtVonTimeSpan.Text = _objects[position].Start.ToString(@"hh\:mm");
                txtBisTimeSpan.Text = _objects[position].End.ToString(@"hh\:mm");
            }

            // The handlers are added once, when the row is inflated, and take the slot the row
            // shows now from its tag. ItemTapped must be set, or a tap throws.
            view.Tag = position;
            // Adding the handlers on every bind would stack another pair on each reuse, so one tap
            // would call ItemTapped several times.
            if (convertView == null)
            {
                view.Click += (sender, args) => { ItemTapped(sender, new AvailabilityEventArgs(_objects[(int)view.Tag])); };
                imgClock.Click += (sender, args) => { ItemTapped(sender, new AvailabilityEventArgs(_objects[(int)view.Tag])); };
            }

            return view;
        }

        /// <summary>
        /// Each row comes from GetView with no recycled view, and Measure(0, 0) passes an
        /// unspecified spec for both sides, so each row reports its natural size. For example,
        /// three rows of 100 px with 2 px dividers give 300 + 2 × 2 = 304 px.
        /// </summary>
        public void JustifyListViewHeightBasedOnChildren(ListView listView)
        {
            var va = listView as ViewGroup;
            int totalHeight = 0;

            for (int i = 0; i < Count; i++)
            {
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

    /// <summary>
    /// Carries the tapped slot to ItemTapped handlers; the property can also be reassigned.
    /// </summary>
    public class AvailabilityEventArgs : EventArgs
    {
        // Variables
        private Availability availability;

        // Constructor
        public AvailabilityEventArgs(Availability availability)
        {
            this.availability = availability;
        }

        public Availability Availability
        {
            get { return availability; }
            set { availability = value; }
        }
    }
}
