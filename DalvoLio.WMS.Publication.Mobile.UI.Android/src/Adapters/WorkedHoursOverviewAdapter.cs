/*
 * Lists worked days from WorkedHoursViewModel, one row per day showing its display text, full date
 * and worked hours with a postfix. On the day the view model reports as last in its week, the row
 * also hides its separator line. That row then shows a summary block with the sum caption and
 * TotalWorkedHours. Count is taken from WorkedHoursByDay while rows are read from WorkedHours, so
 * the two collections need the same length and order for positions to match.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidApp = Android.App.Application;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.WorkedHours;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using System.Linq;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class WorkedHoursOverviewAdapter : BaseAdapter<WorkedHoursOnDay>
    {
        readonly Activity _context;
        readonly WorkedHoursViewModel _viewModel;

        public WorkedHoursOverviewAdapter(Activity context, WorkedHoursViewModel viewModel) : base()
        {
            if (context == null) throw new ArgumentNullException("context");
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            _context = context;
            _viewModel = viewModel;
        }

        public override int Count
        {
            get { return _viewModel.WorkedHoursByDay.Count; }
        }

        public override WorkedHoursOnDay this[int position]
        {
            // ElementAt uses the collection's indexer when it is a list and otherwise walks it
            // from the start on every call.
            get { return _viewModel.WorkedHours.ElementAt(position); }
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WorkedHoursOnDay item = this[position];
            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            int resource = Resource.Layout.WorktimeOverviewHolderDayItem;

            View view = (convertView != null && convertView.Id == resource) ? 
                convertView : inflater.Inflate(resource, null);

            SetGeneralWorkedHoursProperties(view, item);
            return view;
        }

        /// <summary>
        /// Day text, date and hours are written into the included base block, found by
        /// BaseIncluded, rather than into the row's root view.
        /// </summary>
        void SetGeneralWorkedHoursProperties(View view, WorkedHoursOnDay workedHoursOnDay)
        {
            View v = view.FindViewById<View>(Resource.Id.BaseIncluded);
            v.FindViewById<TextView>(Resource.Id.txtWorkTimeOverviewDay).Text = workedHoursOnDay.GetDisplayText();
            v.FindViewById<TextView>(Resource.Id.txtWorkTimeOverviewDate).Text = workedHoursOnDay.GetFullDate();
            v.FindViewById<TextView>(Resource.Id.txtWorkTimeOverviewClock).Text = FormatHelper.FormatTimeSpanWithPostfix(workedHoursOnDay.WorkedHours,
                                                                                                                        AndroidApp.Context,
                                                                                                                        false);

            // Invisible keeps the line's space in the layout, unlike Gone, so the row keeps its
            // height when the line is hidden.
            if (_viewModel.IsLastInWeek(workedHoursOnDay.StartTime))
            {
                view.FindViewById<View>(Resource.Id.WorkTimeOverviewLine).Visibility = ViewStates.Invisible;
                View vSum = view.FindViewById<View>(Resource.Id.AdditionalDayResults);
                vSum.Visibility = ViewStates.Visible;
                vSum.FindViewById<TextView>(Resource.Id.txtWorkTimeOverviewCalendarWeek).Text = 
                    AndroidApp.Context.Resources.GetString(Resource.String.WorkTimeSumCaption);
                // The summary shows the view model's TotalWorkedHours, formatted with the same
                // helper and flag as the day's own hours.
                vSum.FindViewById<TextView>(Resource.Id.txtWorkTimeOverviewTimeSpan).Text = 
                    FormatHelper.FormatTimeSpanWithPostfix(_viewModel.TotalWorkedHours, AndroidApp.Context, false);
            }
        }
    }
}
