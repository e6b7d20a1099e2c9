/*
 * Shows a two-tab leave screen, balance and requests, inside a FragmentTabHost and owns the
 * LeaveViewModel that both tab fragments take from it in their OnResume. OnCreate builds the tabs,
 * picks the starting tab from ViewModel.DefaultSelection and disables a tab when its subscription
 * flag is false. The add button, and the fragments through the shared request code, open child
 * activities with the view model serialized to JSON in an Intent extra. When a child returns Ok
 * with JSON that deserializes, OnActivityResult swaps in the returned view model, and the
 * fragments pick it up on their next resume.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using Java.Lang;
using Microsoft.AppCenter.Analytics;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    [Activity]
    public class LeaveActivity : BaseFragmentActivity<LeaveViewModel>
    {
        private FragmentTabHost _tabHost;
        private ImageButton _btnAddNewLeave;
        private const string TabTagBalance = "balance";
        private const string TabTagRequest = "request";
        /// <summary>
        /// Tab ids are positions in the TabWidget and follow the order of the CreateTab calls in
        /// OnCreate: balance is added first (0) and request second (1). Reordering those calls
        /// means changing these ids too.
        /// </summary>
        private const int BalanceTabId = 0;
        private const int RequestTabId = 1;
        /// <summary>
        /// Public so the fragments start their child activities through the host with this same
        /// code, which routes every such result to OnActivityResult here.
        /// </summary>
        public const int FragmentActivitiesRequestCode = 1111;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Leave");
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_leave);
            // A fresh view model; OnActivityResult may later replace this instance with one
            // returned by a child activity.
            ViewModel = new LeaveViewModel();
            _tabHost = FindViewById<FragmentTabHost>(Resource.Id.tabhost);
            // Setup has to run before any tab is added; fragments are swapped into the TabContent
            // frame.
            _tabHost.Setup(this, SupportFragmentManager, Android.Resource.Id.TabContent);

            CreateTab(Class.FromType(typeof(LeaveBalanceFragment)), TabTagBalance,
                Resources.GetString(Resource.String.LeaveBalanceTitle));
            CreateTab(Class.FromType(typeof(LeaveRequestFragment)), TabTagRequest,
                Resources.GetString(Resource.String.LeaveRequestTabTitle));
            _btnAddNewLeave = FindViewById<ImageButton>(Resource.Id.btnAddNewLeave);
            _btnAddNewLeave.Click += AddNewLeaveHandler;

            // If DefaultSelection matches neither value, no tab is set here and the tab host keeps
            // its default current tab.
            if (ViewModel.DefaultSelection == LeaveDefaultSelection.LeaveBalance)
            {
                _tabHost.SetCurrentTabByTag(TabTagBalance);
            }
            else if (ViewModel.DefaultSelection == LeaveDefaultSelection.LeaveRequest)
            {
                _tabHost.SetCurrentTabByTag(TabTagRequest);
            }

            // Without the request subscription, only the tab's indicator view is disabled, and the
            // add button is both hidden and disabled.
            if (ViewModel.HasLeaveRequestSubscription == false)
            {
                DisableTab(RequestTabId);
                _btnAddNewLeave.Visibility = ViewStates.Gone;
                _btnAddNewLeave.Enabled = false;
            }


            if (ViewModel.HasLeaveBalanceSubscription == false)
            {
                DisableTab(BalanceTabId);
            }
        }

        private void AddNewLeaveHandler(object sender, EventArgs e)
        {
            using (var leaveRequestRegistrationActivityIntent =
                new Intent(this, typeof(LeaveRequestRegistrationActivity)))
            {
                // The whole view model goes to the registration screen under the same extra key
                // that OnActivityResult reads back.
                var serializedLeaveRequestViewModel = JsonSerializer.Serialize(ViewModel);
                leaveRequestRegistrationActivityIntent.PutExtra("SerializedLeaveRequestViewModel",
                    serializedLeaveRequestViewModel);
                StartActivityForResult(leaveRequestRegistrationActivityIntent,
                    FragmentActivitiesRequestCode);
            }
        }

        private void CreateTab(Class activityType, string tag, string label)
        {
            var indicator = GetTabIndicatorView(_tabHost.Context, label);
            var tabSpec = _tabHost.NewTabSpec(tag).SetIndicator(indicator);
            // No arguments bundle is given; the fragment gets its data from ViewModel in OnResume
            // instead.
            _tabHost.AddTab(tabSpec, activityType, null);
        }

        private View GetTabIndicatorView(Context context, string title)
        {
            // Inflated without a parent, because the tab host attaches the indicator itself.
            var tabIndicator = LayoutInflater.From(context).Inflate(Resource.Layout.tab_item, null);
            tabIndicator.FindViewById<TextView>(Resource.Id.tabTitle).Text = title;

            return tabIndicator;
        }

        private void DisableTab(int tabId)
        {
            // tabId is a child position in the TabWidget, so it must match the order the tabs were
            // added.
            _tabHost.TabWidget.GetChildTabViewAt(tabId).Enabled = false;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == FragmentActivitiesRequestCode)
            {
                // Set for every result under this request code, including cancelled ones.
                BackFromPreviousActivity = true;

                if (resultCode == Result.Ok && data != null)
                {
                    var serializedLeaveRequestViewModel = data.GetStringExtra("SerializedLeaveRequestViewModel");
                    // When the extra is missing or cannot be deserialized, the current ViewModel
                    // is kept unchanged.
                    if (JsonSerializer.TryDeserialize(serializedLeaveRequestViewModel, true,
                        out LeaveViewModel viewModel))
                    {
                        // The fragments read leaveActivity.ViewModel in OnResume, so they see this
                        // new instance once they resume.
                        ViewModel = viewModel;
                    }
                }
            }
        }
    }
}
