/*
 * Feeds an Android expandable list with one group per current leave-balance task. Under each group
 * it shows a starting-balance row, then one row per mutation of that task. The constructor loads
 * the localized mutation-type labels once, and GetChildView looks up each mutation's label there.
 * Group rows show the task description and total duration, tinted while expanded. GetGroup and
 * GetChild return null, so rows are drawn from the task list alone and ids are the raw positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;

using Object = Java.Lang.Object;

using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters
{
    public class LeaveBalanceDetailsAdapter : BaseExpandableListAdapter
    {
        private readonly Activity _context;
        private readonly IList<CurrentLeaveBalanceTask> _leaveBalanceTasks;

        /// <summary>
        /// Filled once by InitializedMutationTypes. A mutation whose type has no entry makes the
        /// indexer in GetChildView throw KeyNotFoundException.
        /// </summary>
        private IDictionary<LeaveBalanceMutationType, string> _translatedTypes;

        public LeaveBalanceDetailsAdapter(Activity context, IList<CurrentLeaveBalanceTask> leaveBalanceTasks)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (leaveBalanceTasks == null)
                throw new ArgumentNullException(nameof(leaveBalanceTasks));

            _leaveBalanceTasks = leaveBalanceTasks;
            _context = context;

            // Must run after _context is assigned, because the localization helper is given the
            // activity.
            InitializedMutationTypes();
        }

        public override Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // The extra row is the begin-of-day balance at child position 0. For example, a task
            // with 3 mutations gets 4 child rows at positions 0 to 3. Mutations is counted through
            // LINQ on every call.
            return _leaveBalanceTasks[groupPosition].Mutations.Count() + 1;
        }

        /// <summary>
        /// The first row of each group contains the balance at the beginning of that day
        /// All other rows represent a mutation
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is. Both texts are overwritten below, so nothing from
            // its previous position stays visible.
            View view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.list_item_details_leave_balance, null);

            string type;
            string mutation;

            CurrentLeaveBalanceTask leaveBalanceTask = _leaveBalanceTasks[groupPosition];

            if (childPosition > 0)
            {
                // Child positions are shifted by one because position 0 is the begin row. For
                // example, childPosition 2 reads the mutation at index 1.
                LeaveBalanceMutation mutationDetail = leaveBalanceTask.Mutations.ElementAt(childPosition - 1);

                type = _translatedTypes[mutationDetail.MutationType];
                mutation = FormatHelper.FormatTimeSpanWithPostfix(mutationDetail.Mutation, _context, false);
            }
            else
            {
                type = _context.Resources.GetString(Resource.String.body_details_leave_balance_begin_card);
                // The begin row shows the task's OldBalance, formatted the same way as the
                // mutations.
                mutation = FormatHelper.FormatTimeSpanWithPostfix(leaveBalanceTask.OldBalance, _context, false);
            }

            var mutationTypeTextView = view.FindViewById<TextView>(Resource.Id.textview_details_leave_balance_mutation_type);
            var mutationTextView = view.FindViewById<TextView>(Resource.Id.textview_details_leave_balance_mutation);

            mutationTypeTextView.Text = type;
            mutationTextView.Text = mutation;

            return view;
        }

        public override Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.group_details_leave_balance, null);

            TextView taskTextView = view.FindViewById<TextView>(Resource.Id.textview_details_leave_balance_task);
            TextView totalMutationTextView = view.FindViewById<TextView>(Resource.Id.textview_details_leave_balance_total);

            taskTextView.Text = _leaveBalanceTasks[groupPosition].Description;
            totalMutationTextView.Text = FormatHelper.FormatTimeSpanWithPostfix(_leaveBalanceTasks[groupPosition].TotalDuration, _context, false);

            // Both branches set a colour because a recycled group view may still carry the other
            // state's colour.
            if (isExpanded)
            {
                Color color = ColorHelper.DalvoLioColor;

                taskTextView.SetTextColor(color);
                totalMutationTextView.SetTextColor(color);
            }
            else
            {
                taskTextView.SetTextColor(Color.Black);
                totalMutationTextView.SetTextColor(Color.Black);
            }

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Child rows are display-only and can't be selected.
            return false;
        }

        public override int GroupCount
        {
            get { return _leaveBalanceTasks.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        private void InitializedMutationTypes()
        {
            // Supplies the labels that GetChildView uses for mutation rows, keyed by
            // LeaveBalanceMutationType.
            _translatedTypes = LocalizationHelper.GetLocalizedStrings<LeaveBalanceMutationType>(_context);
        }
    }
}
