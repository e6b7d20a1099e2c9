using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using FreizeitEntity = DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Freizeit
{
    /// <summary>
    /// Screen that adds, edits or deletes one free-time entry. It reads the entry to edit from the
    /// SerializedFreizeit extra (absent when adding) and returns the server's list under the same
    /// key.
    /// </summary>
    [Activity]
    public class FreizeitMaintainActivity : BaseFragmentActivity<FreizeitMaintainViewModel>, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// 00:00 to this end is what the overview shows as the whole day.
        /// </summary>
        private static readonly TimeSpan WholeDayEnd = new TimeSpan(23, 59, 0);

        private TextView _txtDate;
        private TextView _txtStartTime;
        private TextView _txtEndTime;
        private Switch _switchWholeDay;
        private Button _btnSave;
        private Button _btnDelete;

        private bool _isEdit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Freizeit Maintain");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_freizeit_maintain);

            ViewModel = new FreizeitMaintainViewModel();

            // Only an entry tapped on the overview is passed; without it a new entry is added.
            _isEdit = JsonSerializer.TryDeserialize(Intent.GetStringExtra(DataExchangeConstants.SerializedFreizeit), true, out FreizeitEntity freizeit);
            if (_isEdit)
            {
                ViewModel.Freizeit = freizeit;
                ViewModel.AllDay = freizeit.Start == TimeSpan.Zero && freizeit.End == WholeDayEnd;
            }

            _txtDate = FindViewById<TextView>(Resource.Id.txtFreizeitDate);
            _txtStartTime = FindViewById<TextView>(Resource.Id.txtFreizeitStartTime);
            _txtEndTime = FindViewById<TextView>(Resource.Id.txtFreizeitEndTime);
            _switchWholeDay = FindViewById<Switch>(Resource.Id.switchFreizeitWholeDay);
            _btnSave = FindViewById<Button>(Resource.Id.btnFreizeitSave);
            _btnDelete = FindViewById<Button>(Resource.Id.btnFreizeitDelete);

            _switchWholeDay.Checked = ViewModel.AllDay;
            _switchWholeDay.CheckedChange += (sender, e) => ViewModel.AllDay = _switchWholeDay.Checked;

            _txtDate.Click += ShowDateDialog;
            _txtStartTime.Click += ShowStartTimeDialog;
            _txtEndTime.Click += ShowEndTimeDialog;
            _btnSave.Click += SaveClick;
            _btnDelete.Click += DeleteClick;
            _btnDelete.Visibility = _isEdit ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();

            ViewModel.RegistrationDateChanged += ShowFreizeit;
            ViewModel.StartTimeChanged += ShowFreizeit;
            ViewModel.EndTimeChanged += ShowFreizeit;
            ViewModel.AllDayChanged += AllDayChanged;
            ViewModel.FirstMutationDateChanged += FirstMutationDateChanged;
            ViewModel.RegistrationCompleted += RegistrationCompleted;

            // The first mutation date may have arrived before the screen listened for it.
            FirstMutationDateChanged(null, null);
            ShowFreizeit(null, null);
        }

        protected override void OnPause()
        {
            ViewModel.RegistrationDateChanged -= ShowFreizeit;
            ViewModel.StartTimeChanged -= ShowFreizeit;
            ViewModel.EndTimeChanged -= ShowFreizeit;
            ViewModel.AllDayChanged -= AllDayChanged;
            ViewModel.FirstMutationDateChanged -= FirstMutationDateChanged;
            ViewModel.RegistrationCompleted -= RegistrationCompleted;

            base.OnPause();
        }

        private void ShowFreizeit(object sender, EventArgs e)
        {
            _txtDate.Text = ViewModel.Freizeit.GetDateDisplayText();
            _txtStartTime.Text = ViewModel.StartTime.ToString(@"hh\:mm");
            _txtEndTime.Text = ViewModel.EndTime.ToString(@"hh\:mm");
            // A whole day has no times to choose.
            _txtStartTime.Visibility = _txtEndTime.Visibility = ViewModel.AllDay ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// A new entry cannot lie before the first date that may still be changed.
        /// </summary>
        private void FirstMutationDateChanged(object sender, EventArgs e)
        {
            if (!_isEdit && ViewModel.RegistrationDate < ViewModel.FirstMutationDate.Date)
            {
                ViewModel.RegistrationDate = ViewModel.FirstMutationDate.Date;
            }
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

            ShowFreizeit(sender, e);
        }

        private void ShowDateDialog(object sender, EventArgs e)
        {
            var date = ViewModel.RegistrationDate;
            using (var datePickerDialog = new DatePickerDialog(this, Resource.Style.SpinnerDatePicker, this, date.Year, date.GetMonth(), date.Day))
            {
                // Dates before the first mutation date cannot be picked.
                datePickerDialog.DatePicker.MinDate = ViewModel.FirstMutationDate.Date.GetEpochMilliseconds();
                datePickerDialog.ShowWithDalvoLioDefaults();
            }
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The picker's month counts from 0.
            ViewModel.RegistrationDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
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
        /// Neither save call sets IsBusy, so the busy dialog is raised here.
        /// </summary>
        private async void SaveClick(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;

            if (_isEdit)
            {
                await ViewModel.UpdateFreizeit(ViewModel.Freizeit);
            }
            else
            {
                await ViewModel.SaveNewFreizeit();
            }

            ViewModel.IsBusy = false;
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(Resource.String.freizeit_delete_question, this, userConfirmed =>
            {
                if (userConfirmed)
                {
                    ViewModel.DeleteFreizeit(ViewModel.Freizeit);
                }
            });
            AlertDialog.Show();
        }

        /// <summary>
        /// Hands the server's list back to the overview, which shows it without fetching again.
        /// </summary>
        private void RegistrationCompleted(object sender, IList<FreizeitEntity> freizeitList)
        {
            using (var resultIntent = new Intent())
            {
                resultIntent.PutExtra(DataExchangeConstants.SerializedFreizeit, JsonSerializer.Serialize(freizeitList));
                SetResult(Result.Ok, resultIntent);
                Finish();
            }
        }
    }
}
