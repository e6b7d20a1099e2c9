/*
 * Lets the user pick one of the weeks that have worked hours and lists that week's hours. Two
 * adapters read the same view model: one fills the week spinner from AvailablePeriods, and the
 * other fills the list from WorkedHours. OnResume attaches the view model events and the spinner's
 * selection handler and, unless the screen is finishing or returning from another screen, asks for
 * the available weeks. When the weeks arrive, the spinner is refreshed and its selection asks for
 * that week's hours; when the hours arrive, the list is refreshed. If there are no weeks, or no
 * hours in the chosen week, a text giving the reason is shown instead.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using Microsoft.AppCenter.Analytics;
using System;
using System.Linq;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.WorkedHours
{
    /// <summary>
    /// Screen that shows the employee's worked hours per day for the week chosen in the spinner,
    /// with the week's total under the last day.
    /// </summary>
    [Activity]
    public class WorkedHoursActivity : BaseFragmentActivity<WorkedHoursViewModel>
    {
        private Spinner _workedHoursAvailableWeeksSpinner;
        private ListView _workedHoursListView;
        private TextView _workedHoursUnavailableReasonTextView;
        private Button _buttonFaq;

        private WorkedHoursAvailableWeeksAdapter _workedHoursAvailableWeeksAdapter;
        private WorkedHoursOverviewAdapter _workedHoursOverviewAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Worked Hours");
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_worked_hours);

            ViewModel = new WorkedHoursViewModel();

            _workedHoursUnavailableReasonTextView = FindViewById<TextView>(Resource.Id.txtWorkedHoursUnavailable);
            _buttonFaq = FindViewById<Button>(Resource.Id.btnWorkedHoursFaq);
            _buttonFaq.Click += NavigateToFaq;

            _workedHoursAvailableWeeksSpinner = FindViewById<Spinner>(Resource.Id.spinnerWorkedHoursWeeks);
            // Both adapters receive the view model itself and read its lists when asked to redraw,
            // so NotifyDataSetChanged is how new data reaches the screen.
            _workedHoursAvailableWeeksAdapter = new WorkedHoursAvailableWeeksAdapter(this, ViewModel);
            _workedHoursAvailableWeeksSpinner.Adapter = _workedHoursAvailableWeeksAdapter;

            _workedHoursListView = FindViewById<ListView>(Resource.Id.lvwWorkedHours);
            _workedHoursOverviewAdapter = new WorkedHoursOverviewAdapter(this, ViewModel);
            _workedHoursListView.Adapter = _workedHoursOverviewAdapter;
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.GetAvailableWorkedHoursCompleted += GetAvailableWorkedHoursCompleted;
            ViewModel.GetWorkedHoursCompleted += GetWorkedHoursCompleted;
            // The selection handler is attached only while the screen is resumed, alongside the
            // view model events it depends on.
            _workedHoursAvailableWeeksSpinner.ItemSelected += WorkedHoursAvailableWeeksSpinnerItemSelected;

            // Loaded once the answer is listened for; skipped when returning from another screen,
            // so the chosen week is kept.
            if (!IsFinishing && !BackFromPreviousActivity)
            {
                ViewModel.GetAvailableWorkedHours();
            }
        }

        protected override void OnPause()
        {
            ViewModel.GetAvailableWorkedHoursCompleted -= GetAvailableWorkedHoursCompleted;
            ViewModel.GetWorkedHoursCompleted -= GetWorkedHoursCompleted;
            // Must mirror OnResume; a handler left attached would run twice after the next resume.
            _workedHoursAvailableWeeksSpinner.ItemSelected -= WorkedHoursAvailableWeeksSpinnerItemSelected;
            base.OnPause();
        }

        private void GetAvailableWorkedHoursCompleted(object sender, EventArgs e)
        {
            // With items the spinner selects the first (newest) week, which loads its hours.
            _workedHoursAvailableWeeksAdapter.NotifyDataSetChanged();

            if (ViewModel.AvailablePeriods.Any())
            {
                // With a single week the spinner reads as a plain label.
                if (!ViewModel.HasMultipleWeeks)
                {
                    _workedHoursAvailableWeeksSpinner.Enabled = false;
                    _workedHoursAvailableWeeksSpinner.Background = null;
                }

                // The spinner is shown again here because an earlier answer with no weeks may have
                // hidden it.
                _workedHoursAvailableWeeksSpinner.Visibility = ViewStates.Visible;
            }
            else
            {
                _workedHoursAvailableWeeksSpinner.Visibility = ViewStates.Gone;
                // With no weeks, the spinner is hidden, so the reason text is the only content
                // shown.
                SetWorkedHoursUnavailableReason(Resource.String.WorkedHoursNoWeeksAvailable);
            }
        }

        private void WorkedHoursAvailableWeeksSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Ignores a position past the end of the periods: with 3 periods, positions 0 to 2
            // load hours, and position 3 or higher returns without a request.
            if (ViewModel.AvailablePeriods.Count <= e.Position)
            {
                return;
            }

            var selectedPeriod = ViewModel.AvailablePeriods[e.Position];
            // The chosen period supplies the year and week number that identify the week to load.
            ViewModel.GetWorkedHours(selectedPeriod.Year, selectedPeriod.WeekNumber);
        }

        private void GetWorkedHoursCompleted(object sender, EventArgs e)
        {
            _workedHoursOverviewAdapter.NotifyDataSetChanged();

            // An empty week keeps the spinner but shows a reason text; otherwise the text is
            // hidden, which also clears a message left from an earlier week.
            if (!ViewModel.WorkedHours.Any())
            {
                SetWorkedHoursUnavailableReason(Resource.String.WorkedHoursNoneInWeek);
            }
            else
            {
                _workedHoursUnavailableReasonTextView.Visibility = ViewStates.Gone;
            }
        }

        private void SetWorkedHoursUnavailableReason(int resourceMessageId)
        {
            // Making the text visible here is what undoes the Gone set in GetWorkedHoursCompleted
            // when a later answer is empty.
            _workedHoursUnavailableReasonTextView.Visibility = ViewStates.Visible;
            _workedHoursUnavailableReasonTextView.Text = GetString(resourceMessageId);
        }
    }
}
