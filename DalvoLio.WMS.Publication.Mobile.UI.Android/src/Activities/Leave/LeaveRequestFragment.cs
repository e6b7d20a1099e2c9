/*
 * Shows the employee's leave requests on the request tab, or an empty-state panel with an add
 * button when there are none. Each OnResume takes the host activity's view model, subscribes once
 * to GetLeaveRequestCompleted, builds a new adapter and loads the requests. When loading
 * completes, the list or the empty panel is shown and any selection is cleared. The adapter's
 * PositionToEdit holds the one row chosen by long press: a long press toggles it, and a normal tap
 * either clears it or opens the detail screen for a request that has manager remarks. Child
 * screens are started through the host with the shared request code.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Leave
{
    [Activity]
    public class LeaveRequestFragment : BaseFragment<LeaveViewModel>
    {
        private ListView _leaveRequestListview;
        private LeaveRequestDetailsAdapter _leaveRequestDetailsAdapter;
        private View _newRequestContainer;
        private View _leaveRequestListviewContainer;
        private Button _addFirstNewLeave;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            if (inflater == null) throw new ArgumentNullException(nameof(inflater));
            var view = inflater.Inflate(Resource.Layout.activity_leave_request_list, container, false);
            _leaveRequestListviewContainer = view.FindViewById<View>(Resource.Id.leave_request_listview_container);
            _leaveRequestListview = view.FindViewById<ListView>(Resource.Id.leave_request_listview);
            _newRequestContainer = view.FindViewById<View>(Resource.Id.new_leave_request_container);
            _addFirstNewLeave = view.FindViewById<Button>(Resource.Id.addFirstNewLeave);
            _addFirstNewLeave.Click += AddFirstNewLeaveHandler;

            var txtMessageToEmployee = view.FindViewById<TextView>(Resource.Id.txtMessageToEmployee);
            // addFirstNewLeave is the id of the same view as _addFirstNewLeave; a Button is a
            // TextView, so its label is set here.
            var txtAddNewLeave = view.FindViewById<TextView>(Resource.Id.addFirstNewLeave);
            txtMessageToEmployee.Text = view.Resources.GetString(Resource.String.MessageToEmployee);
            txtAddNewLeave.Text = view.Resources.GetString(Resource.String.AddNewLeave);

            _leaveRequestListview.ItemLongClick += LeaveRequestListviewLongClick;
            _leaveRequestListview.ItemClick += LeaveRequestListviewItemClick;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            var leaveActivity = (LeaveActivity) Activity;
            ViewModel = leaveActivity.ViewModel;

            // Removed first, so the handler runs once per load however often the fragment resumes.
            ViewModel.GetLeaveRequestCompleted -= HandleGetLeaveRequestCompleted;
            ViewModel.GetLeaveRequestCompleted += HandleGetLeaveRequestCompleted;

            // A new adapter is made on every resume, bound to the view model just taken from the
            // host. RemoveLeaveRequest is passed to it as its callback.
            _leaveRequestDetailsAdapter =
                new LeaveRequestDetailsAdapter(Activity, ViewModel, ViewModel.RemoveLeaveRequest);
            _leaveRequestListview.Adapter = _leaveRequestDetailsAdapter;

            // HandleGetLeaveRequestCompleted updates the views once this load completes.
            ViewModel.GetEmployeeLeaveRequests();
        }

        private void AddFirstNewLeaveHandler(object sender, EventArgs e)
        {
            using (var leaveRequestRegistrationActivityIntent =
                new Intent(Activity, typeof(LeaveRequestRegistrationActivity)))
            {
                // The whole view model is sent under the extra key that
                // LeaveActivity.OnActivityResult also reads back.
                var serializedLeaveRequestViewModel = JsonSerializer.Serialize(ViewModel);
                leaveRequestRegistrationActivityIntent.PutExtra("SerializedLeaveRequestViewModel",
                    serializedLeaveRequestViewModel);
                Activity.StartActivityForResult(leaveRequestRegistrationActivityIntent,
                    LeaveActivity.FragmentActivitiesRequestCode);
            }
        }

        void HandleGetLeaveRequestCompleted(object sender, EventArgs e)
        {
            // The selection is cleared after each load, so a stale position cannot point at a
            // different row in the new data.
            SelectListOrNewRequestContainer();
            SetSelection();
        }

        /// <summary>
        /// null means no row is selected; NotifyDataSetChanged makes the adapter draw the rows
        /// again with the new PositionToEdit.
        /// </summary>
        private void SetSelection(int? position = null)
        {
            _leaveRequestDetailsAdapter.PositionToEdit = position;
            _leaveRequestDetailsAdapter.NotifyDataSetChanged();
        }

        private void SelectListOrNewRequestContainer()
        {
            // An empty list shows the panel with the add button in place of the list.
            if (ViewModel.LeaveRequestDetails.Any())
            {
                _leaveRequestListviewContainer.Visibility = ViewStates.Visible;
                _newRequestContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                _newRequestContainer.Visibility = ViewStates.Visible;
                _leaveRequestListviewContainer.Visibility = ViewStates.Gone;
            }
        }

        private void LeaveRequestListviewLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            var longClickedItem = _leaveRequestDetailsAdapter.PositionToEdit;

            // Toggles the selection: with row 3 selected, a long press on 3 clears it, a long
            // press on 5 moves it to 5, and with nothing selected a long press on 2 selects 2.
            if (longClickedItem == e.Position && longClickedItem != null)
            {
                SetSelection();
            }
            else
            {
                SetSelection(e.Position);
            }
        }
        
        /*
         * When this method gets called, there are two possibilities:
         * 1. One of the leave details is selected (to provide feedback for one of the buttons), and this click now should deselect the
         *    selected item.
         * 2. No item is selected, and the user really wants to open the details of the leave request. 
         */
        private void LeaveRequestListviewItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // if already any item clicked, unselect it(this method was called to deselect it). 
            var itemClicked = _leaveRequestDetailsAdapter.PositionToEdit;
            // Any selected row means this tap only clears the selection, whichever row was tapped.
            if (itemClicked != null)
            {
                SetSelection();
                return;
            }

            // A tap on a request without manager remarks does nothing.
            if (ViewModel.LeaveRequestDetails[e.Position].HasManagerRemarks)
            {
                // Set first, because NavigateToLeaveRequestDetailActivity serializes
                // SelectedLeaveRequest.
                ViewModel.SelectedLeaveRequest = ViewModel.LeaveRequestDetails[e.Position];
                NavigateToLeaveRequestDetailActivity();
            }
        }

        private void NavigateToLeaveRequestDetailActivity()
        {
            using (var leaveRequestDetailActivityIntent = new Intent(Activity, typeof(LeaveRequestDetailActivity)))
            {
                // Only the selected request is sent, not the whole view model, under its own extra
                // key.
                var serializedLeaveRequestDetails = JsonSerializer.Serialize(ViewModel.SelectedLeaveRequest);
                leaveRequestDetailActivityIntent.PutExtra("SerializedLeaveRequestDetails",
                    serializedLeaveRequestDetails);
                Activity.StartActivityForResult(leaveRequestDetailActivityIntent,
                    LeaveActivity.FragmentActivitiesRequestCode);
            }
        }
    }
}
