/*
 * Shows the breakdown of the current leave balance in an expandable list, using a LeaveViewModel
 * passed as JSON in the "SerializedLeaveBalanceViewModel" extra. Only balance tasks with IsDays
 * false are handed to the adapter, and a footer row shows the formatted total and the based-on
 * date text. Only one group stays expanded at a time: expanding a group collapses the one recorded
 * in _lastExpandedGroupPosition, and the newly expanded row's height is then animated from zero up
 * to its current height.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    [Activity]
    public class LeaveBalanceDetailActivity : BaseFragmentActivity<LeaveViewModel>
    {
        private ExpandableListView _expandableListView;
        private LeaveBalanceDetailsAdapter _leaveBalanceDetailsAdapter;
        private TextView _txtTotalBalance;
        private TextView _txtBasedOn;
        /// <summary>
        /// Starts at 0, so if group 0 is the first group expanded, nothing is collapsed; if group 2
        /// is expanded first, CollapseGroup(0) is called on an already collapsed group.
        /// </summary>
        private int _lastExpandedGroupPosition;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var serializedLeaveBalanceViewModel = Intent.GetStringExtra("SerializedLeaveBalanceViewModel");
            // ViewModel is replaced only when deserialization succeeds, and every line below reads
            // from it.
            if (JsonSerializer.TryDeserialize(serializedLeaveBalanceViewModel,
                true, out LeaveViewModel viewModel))
            {
                ViewModel = viewModel;
            }

            SetContentView(Resource.Layout.activity_leave_balance_detail);

            _expandableListView = FindViewById<ExpandableListView>(Resource.Id.currentLeaveBalanceDetails_listView);
            _txtBasedOn = FindViewById<TextView>(Resource.Id.txtBasedOn);

            // Tasks with IsDays true are left out of the list.
            _leaveBalanceDetailsAdapter = new LeaveBalanceDetailsAdapter(
                this, ViewModel.CurrentLeaveBalanceTasks.Where(task => task.IsDays == false).ToList());

            _txtBasedOn.Text = string.Format(CultureInfo.CurrentUICulture,
                Application.Context.Resources.GetString(Resource.String.LeaveBasedOnDate),
                ViewModel.BasedOnDate);

            // The footer is inflated without a parent and added before SetAdapter, the order that
            // older ListView versions require.
            var footerView =
                LayoutInflater.Inflate(Resource.Layout.currentLeaveBalanceTotal_listViewFooter, null, false);
            _txtTotalBalance = footerView.FindViewById<TextView>(Resource.Id.txtTotalBalance);
            // false is the days flag, which LeaveBalanceFragment passes as HasLeaveInDays.
            _txtTotalBalance.Text = FormatHelper.FormatTimeSpanWithPostfix(ViewModel.CurrentLeaveBalance,
                Application.Context, false);
            _expandableListView.AddFooterView(footerView);

            _expandableListView.SetAdapter(_leaveBalanceDetailsAdapter);
            _expandableListView.GroupExpand += GroupExpanded;
        }

        private void GroupExpanded(object sender, ExpandableListView.GroupExpandEventArgs e)
        {
            // Expanding the group that is already recorded skips the collapse.
            if (e.GroupPosition != _lastExpandedGroupPosition)
            {
                _expandableListView.CollapseGroup(_lastExpandedGroupPosition);
            }

            // GetChildAt counts visible child views, not adapter positions, so the first visible
            // position is taken off; the groups above are all collapsed.
            var view = _expandableListView.GetChildAt(e.GroupPosition - _expandableListView.FirstVisiblePosition);
            // The row is grown from 0 to view.Height, its height before the animation starts.
            slideAnimator(0, view.Height, view).Start();
            _lastExpandedGroupPosition = e.GroupPosition;
        }

        /// <summary>
        /// Returns an animator that is not yet started. On each frame it writes the animated value
        /// into the view's layout height, and assigning LayoutParameters back makes the view lay
        /// out again with that height.
        /// </summary>
        ValueAnimator slideAnimator(int start, int end, View view)
        {
            var animator = ValueAnimator.OfInt(start, end);
            animator.Update += (sender, e) =>
            {
                var value = (int) animator.AnimatedValue;
                var layoutParams = view.LayoutParameters;
                layoutParams.Height = value;
                view.LayoutParameters = layoutParams;
            };
            return animator;
        }
    }
}
