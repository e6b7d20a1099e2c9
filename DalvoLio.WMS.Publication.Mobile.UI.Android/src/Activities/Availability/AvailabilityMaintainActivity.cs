using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Availability;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using AvailabilityModel = DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability.Availability;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Availability
{
    /// <summary>
    /// Screen that adds, edits, deletes or merges one availability entry. It reads the tapped entry
    /// from the "Availability" extra (absent when adding) and the week from "Availabilities", and
    /// returns the server's list of entries to AvailabilityActivity under SerializedAvailabilities.
    /// </summary>
    [Activity]
    public class AvailabilityMaintainActivity : BaseFragmentActivity<AvailabilityMaintainViewModel>
    {
        /// <summary>
        /// 00:00 to this end is what the overview shows as the whole day.
        /// </summary>
        private static readonly TimeSpan WholeDayEnd = new TimeSpan(23, 59, 0);

        private Spinner _spnDay;
        private TextView _txtStartTime;
        private TextView _txtEndTime;
        private Switch _switchWholeDay;
        private Button _btnSave;
        private Button _btnDelete;

        private bool _isEdit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Availability Maintain");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_availability_maintain);

            ViewModel = new AvailabilityMaintainViewModel();

            // The week's entries are kept in the view model, which groups them by day for the
            // overlap check on save.
            if (JsonSerializer.TryDeserialize(Intent.GetStringExtra("Availabilities"), true, out List<AvailabilityModel> availabilities))
            {
                ViewModel.Availabilities = availabilities;
            }

            // Only an entry tapped on the overview is passed; without it a new entry is added.
            _isEdit = JsonSerializer.TryDeserialize(Intent.GetStringExtra("Availability"), true, out AvailabilityModel availability);
            if (_isEdit)
            {
                ViewModel.Availability = availability;
                ViewModel.AllDay = availability.Start == TimeSpan.Zero && availability.End == WholeDayEnd;
            }

            _spnDay = FindViewById<Spinner>(Resource.Id.spnAvailabilityDay);
            _txtStartTime = FindViewById<TextView>(Resource.Id.txtAvailabilityStartTime);
            _txtEndTime = FindViewById<TextView>(Resource.Id.txtAvailabilityEndTime);
            _switchWholeDay = FindViewById<Switch>(Resource.Id.switchAvailabilityWholeDay);
            _btnSave = FindViewById<Button>(Resource.Id.btnAvailabilitySave);
            _btnDelete = FindViewById<Button>(Resource.Id.btnAvailabilityDelete);

            var dayNames = LocalizationHelper.GetLocalizedStrings<DayOfWeek>(this);
            // The adapter and the current day are set before ItemSelected is bound, so the first
            // selection cannot reset the day of an edited entry to Monday.
            _spnDay.Adapter = new ArrayAdapter<string>(this, Resource.Layout.availability_day_item, ViewModel.Weekdays.Select(d => dayNames[d]).ToArray());
            _spnDay.SetSelection(ViewModel.Weekdays.IndexOf(ViewModel.RegistrationDay));
            _spnDay.ItemSelected += (sender, e) => ViewModel.RegistrationDay = ViewModel.Weekdays[e.Position];

            _switchWholeDay.Checked = ViewModel.AllDay;
            _switchWholeDay.CheckedChange += (sender, e) => ViewModel.AllDay = _switchWholeDay.Checked;

            _txtStartTime.Click += ShowStartTimeDialog;
            _txtEndTime.Click += ShowEndTimeDialog;
            _btnSave.Click += SaveClick;
            _btnDelete.Click += DeleteClick;
            _btnDelete.Visibility = _isEdit ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();

            ViewModel.StartTimeChanged += ShowTimes;
            ViewModel.EndTimeChanged += ShowTimes;
            ViewModel.AllDayChanged += AllDayChanged;
            ViewModel.RegistrationCompleted += RegistrationCompleted;

            ShowTimes(null, null);
        }

        protected override void OnPause()
        {
            ViewModel.StartTimeChanged -= ShowTimes;
            ViewModel.EndTimeChanged -= ShowTimes;
            ViewModel.AllDayChanged -= AllDayChanged;
            ViewModel.RegistrationCompleted -= RegistrationCompleted;

            base.OnPause();
        }

        private void ShowTimes(object sender, EventArgs e)
        {
            _txtStartTime.Text = ViewModel.StartTime.ToString(@"hh\:mm");
            _txtEndTime.Text = ViewModel.EndTime.ToString(@"hh\:mm");
            // A whole day has no times to choose.
            _txtStartTime.Visibility = _txtEndTime.Visibility = ViewModel.AllDay ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// A whole day is stored as 00:00 to 23:59; switching it off brings the end back within
        /// the range the end picker offers.
        /// </summary>
        private void AllDayChanged(object sender, EventArgs e)
        {
            if (ViewModel.AllDay)
            {
                ViewModel.StartTime = TimeSpan.Zero;
                ViewModel.EndTime = WholeDayEnd;
            }
            else if (ViewModel.EndTime > ViewModel.MaxEndTime)
            {
                ViewModel.EndTime = ViewModel.MaxEndTime;
            }

            ShowTimes(sender, e);
        }

        private void ShowStartTimeDialog(object sender, EventArgs e)
        {
            var timePicker = new IntervalTimePicker(ViewModel.StartTime, TimeRoundingBehavior.Earlier)
            {
                MinTime = ViewModel.MinStartTime,
                MaxTime = ViewModel.MaxStartTime
            };
            // The view model pushes the end forward when it is no longer after the new start.
            timePicker.SelectedTimeChanged += (o, args) => ViewModel.StartTime = timePicker.SelectedTime;
            timePicker.Show(FragmentManager, null);
        }

        private void ShowEndTimeDialog(object sender, EventArgs e)
        {
            // The end cannot be picked earlier than 15 minutes after the start.
            var timePicker = new IntervalTimePicker(ViewModel.EndTime, TimeRoundingBehavior.Later)
            {
                MinTime = ViewModel.MinimumEndTime,
                MaxTime = ViewModel.MaxEndTime
            };
            timePicker.SelectedTimeChanged += (o, args) => ViewModel.EndTime = timePicker.SelectedTime;
            timePicker.Show(FragmentManager, null);
        }

        /// <summary>
        /// Entries of the chosen day that overlap the edited one are offered for merging; declined,
        /// the entry is saved as it is and the server's overlap error is shown.
        /// </summary>
        private void SaveClick(object sender, EventArgs e)
        {
            var overlapping = ViewModel.AvailabilitiesByDay[ViewModel.RegistrationDay]
                .Where(a => a.Id != ViewModel.Availability.Id && a.Start < ViewModel.EndTime && ViewModel.StartTime < a.End)
                .ToList();

            if (!overlapping.Any())
            {
                Save();
                return;
            }

            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(Resource.String.availability_merge_question, this, userConfirmed =>
            {
                if (!userConfirmed)
                {
                    Save();
                    return;
                }

                // The first entry is the one kept: an edited entry keeps its own, a new entry is
                // merged into the first overlapping one.
                if (_isEdit)
                {
                    overlapping.Insert(0, ViewModel.Availability);
                }

                ViewModel.MergeAvailabilities(overlapping);
            });
            AlertDialog.Show();
        }

        private void Save()
        {
            if (_isEdit)
            {
                ViewModel.UpdateAvailability(ViewModel.Availability);
            }
            else
            {
                ViewModel.SaveNewAvailability();
            }
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(Resource.String.availability_delete_question, this, userConfirmed =>
            {
                if (userConfirmed)
                {
                    ViewModel.DeleteAvailability(ViewModel.Availability);
                }
            });
            AlertDialog.Show();
        }

        /// <summary>
        /// Hands the server's list back to the overview, which shows it without fetching again.
        /// </summary>
        private void RegistrationCompleted(object sender, IList<AvailabilityModel> availabilities)
        {
            using (var resultIntent = new Intent())
            {
                resultIntent.PutExtra(DataExchangeConstants.SerializedAvailabilities, JsonSerializer.Serialize(availabilities));
                SetResult(Result.Ok, resultIntent);
                Finish();
            }
        }
    }
}
