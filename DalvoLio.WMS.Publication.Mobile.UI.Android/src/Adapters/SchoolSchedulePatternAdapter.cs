/*
 * Supplies a spinner with one entry per school-schedule pattern from a list fixed at construction.
 * The closed spinner and its dropdown both use the pay-period item layout. Each row's text is the
 * pattern's long display text, built with a localized week acronym that the constructor reads
 * once.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;

using Object = Java.Lang.Object;
using Resource = DalvoLio.WMS.Publication.Mobile.UI.Android.Resource;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class SchoolSchedulePatternAdapter : BaseAdapter<Pattern>
    {
        private readonly Activity _context;
        private readonly IList<Pattern> _patterns;
        /// <summary>
        /// Read once, so every row uses the same acronym.
        /// </summary>
        private readonly string _localizedWeek;

        public SchoolSchedulePatternAdapter(Activity context, IList<Pattern> patterns)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (patterns == null)
                throw new ArgumentNullException(nameof(patterns));

            _context = context;
            // Depends on _context being assigned on the line before.
            _localizedWeek = _context.GetString(Resource.String.body_week_acronym);
            _patterns = patterns;
        }

        public override int Count
        {
            get { return _patterns.Count; }
        }

        public override Pattern this[int position]
        {
            get { return _patterns[position]; }
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }

        public override long GetItemId(int position)
        {
            // Every pattern reports id 0.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }

        private View GetCustomView(int position, View convertView, ViewGroup parent)
        {
            Pattern pattern = this[position];

            // Reuses the pay-period spinner layout and its text view id for pattern rows.
            View view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.spinner_pay_period_item, parent, false);

            view.FindViewById<TextView>(Resource.Id.textview_pay_period_item).Text = pattern.GetDisplayLongText(_localizedWeek);

            return view;
        }
    }
}
