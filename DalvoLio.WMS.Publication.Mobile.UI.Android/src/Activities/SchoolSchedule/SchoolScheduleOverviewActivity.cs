/*
 * Binds two adapters to view-model data: the pattern spinner to AvailablePatterns and the shift
 * list to the view model itself. Both are refreshed with NotifyDataSetChanged when the view model
 * reports that the overview has loaded or that a pattern was selected. Each resume may show the
 * notice dialog and then requests the overview. Android calls OnActivityResult before OnResume, so
 * patterns returned by the registration screen are already handed over when
 * GetSchoolScheduleOverview runs. Choosing an item in the spinner sets SelectedPattern on the view
 * model, and the shift list redraws when SelectedPatternSet is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.SchoolSchedule
{
    /// <summary>
    /// Screen that shows the employee's school timetable patterns, the selected pattern's shifts
    /// per weekday, and opens the registration screen to add a pattern.
    /// </summary>
    [Activity]
    public class SchoolScheduleOverviewActivity : BaseFragmentActivity<OverviewViewModel>
    {
        private LinearLayout _spinnerContainer;
        private Spinner _patternsSpinner;
        private TextView _noPatternsTextView;
        private ListView _shiftsListView;
        private FloatingActionButton _btnAddSchoolSchedule;

        private SchoolSchedulePatternAdapter _patternAdapter;
        private SchoolScheduleShiftsAdapter _shiftsAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting School Schedule");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_school_schedule_overview);

            ViewModel = new OverviewViewModel();

            _spinnerContainer = FindViewById<LinearLayout>(Resource.Id.linearlayout_school_schedule_spinner_container);
            _noPatternsTextView = FindViewById<TextView>(Resource.Id.textview_school_schedule_no_patterns);

            _patternsSpinner = FindViewById<Spinner>(Resource.Id.spinner_school_schedule_patterns);
            // The adapter is given the view model's AvailablePatterns, and the spinner only
            // reflects changes to it after GetSchoolScheduleOverviewCompleted calls
            // NotifyDataSetChanged.
            _patternAdapter = new SchoolSchedulePatternAdapter(this, ViewModel.AvailablePatterns);
            _patternsSpinner.Adapter = _patternAdapter;
            _patternsSpinner.ItemSelected += PatternsSpinnerItemSelected;

            _shiftsListView = FindViewById<ListView>(Resource.Id.listview_school_schedule_shifts);
            // The shifts adapter receives the whole view model rather than a list, and it is
            // redrawn both after a load and after a pattern selection.
            _shiftsAdapter = new SchoolScheduleShiftsAdapter(this, ViewModel);
            _shiftsListView.Adapter = _shiftsAdapter;

            _btnAddSchoolSchedule = FindViewById<FloatingActionButton>(Resource.Id.btn_add_school_schedule);
            _btnAddSchoolSchedule.Click += SchoolScheduleAdd;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Both handlers are detached in OnPause, so view-model results that arrive while the
            // screen is paused do not touch its views.
            ViewModel.GetSchoolScheduleOverviewCompleted += GetSchoolScheduleOverviewCompleted;
            ViewModel.SelectedPatternSet += SelectedPatternSet;

            // The view model decides whether the notice appears; the dialog's buttons save the
            // user's answer through a separate NoticeViewModel.
            if (ViewModel.ShowNotice())
            {
                ShowNotice();
            }

            // Fetches from the server, unless OnActivityResult has just handed over the patterns
            // returned by the registration screen; the view model then only lists them.
            ViewModel.GetSchoolScheduleOverview();
        }

        protected override void OnPause()
        {
            ViewModel.GetSchoolScheduleOverviewCompleted -= GetSchoolScheduleOverviewCompleted;
            ViewModel.SelectedPatternSet -= SelectedPatternSet;

            base.OnPause();
        }

        private void ShowNotice()
        {
            // A new NoticeViewModel is used only to record the answer; this screen's view model is
            // not updated by the dialog.
            var noticeViewModel = new NoticeViewModel();

            using (var builder = new AlertDialog.Builder(this))
            {
                builder.SetTitle(GetString(Resource.String.school_schedule_notice_title));
                builder.SetMessage(GetString(Resource.String.school_schedule_notice_message));
                // Not cancelable, so the user always makes the choice that is kept.
                builder.SetCancelable(false);
                // OK stores true and the do-not-show button stores false, both through
                // SetSchoolScheduleNotice.
                builder.SetPositiveButton(GetString(Resource.String.school_schedule_notice_ok),
                    (sender, args) => noticeViewModel.SetSchoolScheduleNotice(true));
                builder.SetNegativeButton(GetString(Resource.String.school_schedule_notice_do_not_show),
                    (sender, args) => noticeViewModel.SetSchoolScheduleNotice(false));
                // The dialog is created inside the using block and kept in AlertDialog, so it is
                // still available to show after the builder is disposed.
                AlertDialog = builder.Create();
            }

            AlertDialog.Show();
        }

        private void GetSchoolScheduleOverviewCompleted(object sender, EventArgs e)
        {
            // The pattern adapter is refreshed first, so the spinner already knows the new
            // positions when SetSelection runs below.
            _patternAdapter.NotifyDataSetChanged();

            if (ViewModel.AvailablePatterns.Any())
            {
                // With a single pattern the spinner is disabled and its background removed, so it
                // reads as a plain label.
                _patternsSpinner.Enabled = ViewModel.HasMultiplePatterns;
                if (!ViewModel.HasMultiplePatterns)
                {
                    _patternsSpinner.Background = null;
                }

                _spinnerContainer.Visibility = ViewStates.Visible;
                _noPatternsTextView.Visibility = ViewStates.Gone;

                // Without a selected index the spinner keeps whatever position it had.
                if (ViewModel.SelectedPatternIndex.HasValue)
                {
                    _patternsSpinner.SetSelection(ViewModel.SelectedPatternIndex.Value);
                }
            }
            else
            {
                // With no patterns the whole spinner row is hidden and the no-patterns text is
                // shown; the shift list is still refreshed below.
                _spinnerContainer.Visibility = ViewStates.Gone;
                _noPatternsTextView.Visibility = ViewStates.Visible;
            }

            _shiftsAdapter.NotifyDataSetChanged();
        }

        private void PatternsSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Sometimes the data set can change unexpectedly
            if (ViewModel.AvailablePatterns.Count <= e.Position)
            {
                // For example, with two patterns any position of 2 or more returns here and leaves
                // the selection unchanged.
                return;
            }

            // The shifts for this pattern appear when the view model raises SelectedPatternSet,
            // which is handled below.
            ViewModel.SelectedPattern = ViewModel.AvailablePatterns[e.Position];
        }

        private void SelectedPatternSet(object sender, EventArgs e)
        {
            // The shifts adapter reads from the view model, so a redraw is all that a new
            // selection needs.
            _shiftsAdapter.NotifyDataSetChanged();
        }

        private void SchoolScheduleAdd(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(SchoolScheduleRegistrationActivity)))
            {
                // The result comes back through OnActivityResult, which matches it against this
                // inherited RequestCode.
                StartActivityForResult(intent, RequestCode);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The registration screen returns every pattern of the employee, so they are listed
            // without fetching them again.
            if (requestCode == RequestCode && resultCode == Result.Ok
                && JsonSerializer.TryDeserialize<List<Pattern>>(data.GetStringExtra(DataExchangeConstants.SerializedSchoolPatterns), true, out var patterns))
            {
                // This runs only for an Ok result with a readable pattern list; otherwise nothing
                // is handed over, and the resume that follows fetches from the server.
                ViewModel.SetSchoolSchedulePatterns(patterns);
            }
        }
    }
}
