/*
 * Supplies a spinner with one entry per available period of a ScheduleOverviewViewModel. It reads
 * the view model's AvailablePeriods on every access, so replacing that list changes the count and
 * items. The closed spinner and its dropdown share the same row layout and text, both built by
 * GetCustomView.
 */
using System;

using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Views;
using Android.Widget;

using DalvoLio.WMS.Publication.Mobile.Model.Entities;

using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;

using Object = Java.Lang.Object;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class ScheduleAvailableWeeksAdapter : BaseAdapter<Period>
    {
        private readonly Activity _context;
        private readonly ScheduleOverviewViewModel _scheduleOverviewModel;

        private IList<Period> Periods
        {
            get { return _scheduleOverviewModel.AvailablePeriods; }
        }

        public ScheduleAvailableWeeksAdapter(Activity context, ScheduleOverviewViewModel scheduleOverviewViewModel)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (scheduleOverviewViewModel == null)
                throw new ArgumentNullException(nameof(scheduleOverviewViewModel));

            _context = context;
            _scheduleOverviewModel = scheduleOverviewViewModel;
        }

        public override int Count
        {
            get { return Periods.Count; }
        }

        public override Period this[int position]
        {
            get { return Periods[position]; }
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }

        public override long GetItemId(int position)
        {
            // Every period reports id 0.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }

        private View GetCustomView(int position, View convertView, ViewGroup parent)
        {
            Period period = this[position];

            // The view is inflated against the parent without being attached, so the parent's
            // layout parameters apply. A recycled convertView is reused.
            View view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.spinner_pay_period_item, parent, false);

            // Format arguments by index: 0 is the week acronym, 1 the week number, 2 and 3 the
            // start day and date, 4 and 5 the end day and date. They are formatted with the
            // current culture.
            view.FindViewById<TextView>(Resource.Id.textview_pay_period_item).Text = string.Format(CultureInfo.CurrentCulture, _context.Resources.GetString(Resource.String.body_pay_period_extended_details), _context.Resources.GetString(Resource.String.body_week_acronym), period.WeekNumber, period.DateFrom.Day, period.DateFrom, period.DateUntil.Day, period.DateUntil);

            return view;
        }
    }
}
