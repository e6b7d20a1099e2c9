/*
 * Feeds a spinner with the periods from WorkedHoursViewModel.AvailablePeriods, one line per
 * calendar week. Periods is read from the view model on every access, so Count, the indexer and
 * each row follow whatever list it holds at that moment. Both the closed spinner and its drop-down
 * list build their rows through GetCustomView.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class WorkedHoursAvailableWeeksAdapter : BaseAdapter<Period>
    {
        readonly Activity _context;
        readonly WorkedHoursViewModel _workedHoursViewModel;

        /// <summary>
        /// No copy is taken; replacing or changing AvailablePeriods on the view model changes what
        /// this adapter reports.
        /// </summary>
        IList<Period> Periods => _workedHoursViewModel.AvailablePeriods;
        
        public WorkedHoursAvailableWeeksAdapter(Activity context, WorkedHoursViewModel workedHoursViewModel) : base()
        {
            _context = context ?? throw new ArgumentNullException("context");
            _workedHoursViewModel = workedHoursViewModel ?? throw new ArgumentNullException("workedHoursViewModel");
        }

        public override int Count => Periods.Count;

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
            // Every item reports id 0; periods are looked up by position only.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }

        View GetCustomView(int position, View convertView, ViewGroup parent)
        {
            Period period = this[position];
            View view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.WorkedHoursConfigureFilterSpinnerItem, parent, false);
            // The format resource receives, in order, the prefix string, the week number, the
            // start day of month, the start date, the end day of month and the end date. It
            // decides which of them appear and how the dates are formatted, while CurrentCulture
            // drives number and date formatting.
            view.FindViewById<TextView>(Resource.Id.txtContent).Text = string.Format(
                CultureInfo.CurrentCulture,
                _context.Resources.GetString(Resource.String.CalendarWeekDateIntervalText), 
                _context.Resources.GetString(Resource.String.CalendarWeekDatesIntervalPrefix), 
                period.WeekNumber, 
                period.DateFrom.Day, 
                period.DateFrom, 
                period.DateUntil.Day, 
                period.DateUntil);
            return view;
        }
    }
}
