/*
 * Shows a week of availability entries grouped by weekday, Monday through Sunday, and sends
 * entries to a maintenance screen for adding or editing. OnCreate wires the add button and creates
 * the view model. OnStart asks the view model for the overview and redraws through ReloadData once
 * the fetch completes. Add and edit both pass the full week list as JSON, and a list coming back
 * replaces the view model's list before the same redraw runs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using AvailabilityModel = DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability.Availability;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Availability
{
    [Activity]
    public class AvailabilityActivity : BaseFragmentActivity<AvailabilityOverviewViewModel>
    {
        private FloatingActionButton _btnAddAvailability;

        /// <summary>
        /// Add and edit share this request code, so OnActivityResult handles both returns the same
        /// way.
        /// </summary>
        private const int _newAvailabilityRequest = 2;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Availability");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_availability);

            _btnAddAvailability = FindViewById<FloatingActionButton>(Resource.Id.btnAddAvailability);
            _btnAddAvailability.Click += AvailabilityAdd;

            ViewModel = new AvailabilityOverviewViewModel();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Skips the fetch when the activity is closing or has just come back from the
            // maintenance screen, where OnActivityResult already redrew the list.
            if (!IsFinishing && !BackFromPreviousActivity)
            {
                this.ViewModel.GetAvailabilityOverviewCompleted += ReloadData;
                this.ViewModel.GetAvailabilityOverview();
            }
        }

        private void AvailabilityAdd(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(AvailabilityMaintainActivity)))
            {
                // Unlike EditAvailability, no single entry is passed here; only the current week
                // list travels with the intent.
                intent.PutExtra("Availabilities", JsonSerializer.Serialize(ViewModel.WeekAvailabilities.Availabilities));
                StartActivityForResult(intent, _newAvailabilityRequest);
            }
        }

        private void EditAvailability(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(AvailabilityMaintainActivity)))
            {
                var args = (AvailabilityEventArgs)e;
                // The tapped entry comes from the adapter's event arguments, which must be
                // AvailabilityEventArgs or the cast throws.
                intent.PutExtra("Availability", JsonSerializer.Serialize(args.Availability));
                intent.PutExtra("Availabilities", JsonSerializer.Serialize(ViewModel.WeekAvailabilities.Availabilities));
                StartActivityForResult(intent, _newAvailabilityRequest);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == _newAvailabilityRequest)
            {
                BackFromPreviousActivity = true;

                // The list is replaced only on an OK result whose extra deserializes; a cancel or
                // an unreadable payload keeps the current list but still redraws.
                if (resultCode == Result.Ok && JsonSerializer.TryDeserialize<List<AvailabilityModel>>(data.GetStringExtra(DataExchangeConstants.SerializedAvailabilities), true, out var availabilities))
                {
                    ViewModel.SetAvailabilities(availabilities);
                }

                ReloadData(null, null);
            }
        }

        private void ReloadData(object sender, EventArgs e)
        {
            var weekAvailabilities = ViewModel.WeekAvailabilities.Availabilities;

            // Both ID arrays are ordered Monday first, matching the offset computed below.
            var messageIds = new[] { Resource.Id.txtMondayInfo, Resource.Id.txtTuesdayInfo, Resource.Id.txtWednesdayInfo, Resource.Id.txtThursdayInfo, Resource.Id.txtFridayInfo, Resource.Id.txtSaturdayInfo, Resource.Id.txtSundayInfo };
            var availabilityIds = new[] { Resource.Id.lvwMonday, Resource.Id.lvwTuesday, Resource.Id.lvwWednesday, Resource.Id.lvwThursday, Resource.Id.lvwFriday, Resource.Id.lvwSaturday, Resource.Id.lvwSunday };
            // DayOfWeek values run from Sunday (0) to Saturday (6); dropping the first and
            // appending Sunday yields Monday through Sunday.
            var days = Enum.GetValues(typeof(DayOfWeek))
                .OfType<DayOfWeek>()
                .Skip(1)
                .ToList();
            days.Add(DayOfWeek.Sunday);

            foreach (var day in days)
            {
                // Maps the enum value to a Monday-based index: Monday (1) gives (1+6)%7 = 0, and
                // Sunday (0) gives 6.
                var offset = ((int)day + 6) % 7;
                var dayAvailability = weekAvailabilities.Where(d => d.Day == day)?.ToArray();

                var availabilityListView = FindViewById<ListView>(availabilityIds[offset]);
                // A day with entries shows its list and hides its placeholder text; an empty day
                // does the reverse.
                if (dayAvailability.Any())
                {
                    availabilityListView.Visibility = ViewStates.Visible;
                    var availabilitiesAdapter = new AvailabilityOverviewAvailabilitiesAdapter(this,
                                                                                         Resource.Layout.availability_listview_item,
                                                                                         dayAvailability);
                    // A tap on any row opens the edit flow for that entry.
                    availabilitiesAdapter.ItemTapped += EditAvailability;
                    availabilityListView.Adapter = availabilitiesAdapter;
                    availabilitiesAdapter.JustifyListViewHeightBasedOnChildren(availabilityListView);

                    FindViewById<TextView>(messageIds[offset]).Visibility = ViewStates.Gone;
                }
                else
                {
                    FindViewById<TextView>(messageIds[offset]).Visibility = ViewStates.Visible;
                    availabilityListView.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
