/*
 * Shows the user's weekly schedule and lets them pick a week, ask for a shift to be replaced and
 * answer replacement offers. OnStart asks the view model for the available weeks, and when that
 * completes the week spinner refreshes. The spinner's selection handler then settles on a week,
 * first a week named by a notification and otherwise a default week, and requests that week's
 * schedule. GetScheduleCompleted refreshes the shift list. A long press on a replaceable shift
 * opens a reason dialog, and a tap on a requested replacement with a rejection reason opens its
 * details screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Entities;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.Mobile.Model.Extensions;
using static DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings.AppSettings;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Calendar;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Microsoft.AppCenter.Analytics;
using System;
using System.Globalization;
using System.Linq;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Schedule
{
    [global::Android.App.ActivityAttribute]
    public class ScheduleOverviewActivity : BaseFragmentActivity<ScheduleOverviewViewModel>
    {
        private TextView _scheduleUnavailableReasonTextView;
        private Spinner _scheduleAvailableWeeksSpinner;
        private LinearLayout _spinnerContainer;

        private ScheduleAvailableWeeksAdapter _scheduleAvailableWeeksAdapter;
        private ScheduleOverviewShiftsAdapter _scheduleOverviewShiftsAdapter;
        private ListView _shiftsListView;

        private AlertDialog _shiftReplacementDialog;
        private TextView _txtReplacement;
        private TextView _txtReason;
        private ImageButton _buttonCalendar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Tracked before base setup, so the event is recorded before any of the rest of
            // OnCreate runs.
            Analytics.TrackEvent("Starting Schedule Overview");
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Schedule_activity_compose);

            _spinnerContainer = FindViewById<LinearLayout>(Resource.Id.spinner_container);
            _scheduleUnavailableReasonTextView = FindViewById<TextView>(Resource.Id.text_quantity_total);

            // The view model is created and its events are wired before the adapters are built,
            // because both adapters receive it.
            ViewModel = new ScheduleOverviewViewModel();
            ViewModel.GetAvailableSchedulesCompleted += GetAvailableSchedulesCompleted;
            ViewModel.GetScheduleCompleted += GetScheduleCompleted;
            ViewModel.ReplacementResponseCompleted += ReloadData;
            ViewModel.ReplacementRequestCompleted += ReloadData;

            _scheduleAvailableWeeksSpinner = FindViewById<Spinner>(Resource.Id.layoutOrderLinesSpinner);
            _scheduleAvailableWeeksSpinner.ItemSelected += ScheduleAvailableWeeksSpinnerItemSelected;
            _scheduleAvailableWeeksAdapter = new ScheduleAvailableWeeksAdapter(this, ViewModel);
            _scheduleAvailableWeeksSpinner.Adapter = _scheduleAvailableWeeksAdapter;
            _buttonCalendar = FindViewById<ImageButton>(Resource.Id.add_order_line_button);
            _buttonCalendar.SetImageResource(Resource.Drawable.calendar_settings_icon);

            _shiftsListView = FindViewById<ListView>(Resource.Id.shifts_listview);
            // The adapter receives HandleReplacementResponse as the callback for accepting or
            // rejecting eligible replacement shifts.
            _scheduleOverviewShiftsAdapter = new ScheduleOverviewShiftsAdapter(this, ViewModel, HandleReplacementResponse);
            _shiftsListView.Adapter = _scheduleOverviewShiftsAdapter;

            //Create Dialog for replacement request
            _shiftsListView.ItemLongClick += ScheduleOverviewListviewLongClick;
            _buttonCalendar.Click += NavigateToCalendarSettingsActivity;

            _shiftsListView.ItemClick += ScheduleOverviewItemClick;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // No reload while finishing or when BackFromPreviousActivity is set, so the current
            // week and list stay in place.
            if (!IsFinishing && !BackFromPreviousActivity)
            {
                ViewModel.GetAvailableSchedules();
            }
        }

        private void GetAvailableSchedulesCompleted(object sender, EventArgs e)
        {
            _scheduleAvailableWeeksAdapter.NotifyDataSetChanged();

            // With a single week the spinner is disabled and loses its background; the spinner
            // container is shown whenever there is at least one week.
            if (ViewModel.AvailablePeriods.Any())
            {
                if (!ViewModel.HasMultipleSchedules)
                {
                    _scheduleAvailableWeeksSpinner.Enabled = false;
                    _scheduleAvailableWeeksSpinner.Background = null;
                }

                _spinnerContainer.Visibility = ViewStates.Visible;
            }
            else
            {
                // With no weeks, the reason text is shown; if a notification pointed at a week,
                // the user is told it was not found and the request is cleared so it is not
                // reported again.
                SetScheduleUnavailableReason(Resource.String.authorisationNoSchedulesAvailable);

                if (ViewModel.HasToNotify)
                {
                    HandlePeriodToNotifyNotFound();
                    ViewModel.HasToNotify = false;
                }
            }
        }

        private void ScheduleAvailableWeeksSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Sometimes the data set can change unexpectedly
            if (ViewModel.AvailablePeriods.Count <= e.Position)
            {
                return;
            }

            // A notification week takes precedence over the default week. SetSelection returns
            // early and relies on the spinner calling this handler again for the new position.
            // Example: the notified week is at index 2 and the spinner first reports 0, so
            // selection moves to 2; on the second call the positions match, the flag is cleared
            // and week 2 is loaded.
            if (ViewModel.HasToNotify)
            {
                var positionPeriodToNotify = ViewModel.AvailablePeriods.IndexOf(ViewModel.PeriodToNotify);
                if (positionPeriodToNotify >= 0 && positionPeriodToNotify != e.Position)
                {
                    _scheduleAvailableWeeksSpinner.SetSelection(positionPeriodToNotify);
                    return;
                }

                // When the week is not in the list, the user is warned once and the code falls
                // through to load the selected position.
                if (positionPeriodToNotify == -1)
                {
                    HandlePeriodToNotifyNotFound();
                }
                ViewModel.HasToNotify = false;
            }
            else if (ViewModel.HasDefaultPeriod)
            {
                // Cleared before the lookup so the default week steers the selection at most once,
                // even when it is not found.
                ViewModel.HasDefaultPeriod = false;

                var defaultPeriodPosition = ViewModel.AvailablePeriods.IndexOf(ViewModel.DefaultPeriod);
                if (defaultPeriodPosition >= 0 && defaultPeriodPosition != e.Position)
                {
                    _scheduleAvailableWeeksSpinner.SetSelection(defaultPeriodPosition);
                    return;
                }
            }

            // Every path that does not redirect ends here and loads the chosen week.
            var selectedPeriod = ViewModel.AvailablePeriods[e.Position];
            ViewModel.GetSchedule(selectedPeriod.Year, selectedPeriod.WeekNumber);
        }

        private void HandlePeriodToNotifyNotFound()
        {
            // Callers that want a message must call this before clearing HasToNotify; the
            // selection handler clears it after calling this.
            if (!ViewModel.HasToNotify)
            {
                return;
            }

            // The message template is filled with the missing week's number.
            var message = string.Format(CultureInfo.InvariantCulture, global::Android.App.Application.Context.Resources.GetString(Resource.String.notification_period_not_found), ViewModel.PeriodToNotify.WeekNumber);
            AlertDialog = AlertDialogHelper.GetAlertDialog(message, this);
            AlertDialog.Show();
        }

        private void GetScheduleCompleted(object sender, EventArgs e)
        {
            _scheduleOverviewShiftsAdapter.NotifyDataSetChanged();

            // An empty week reuses the no-schedules message; otherwise the reason text is hidden.
            if (!ViewModel.ShiftsByDay.Any())
            {
                SetScheduleUnavailableReason(Resource.String.authorisationNoSchedulesAvailable);
            }
            else
            {
                _scheduleUnavailableReasonTextView.Visibility = ViewStates.Gone;
            }
        }

        private void SetScheduleUnavailableReason(int resourceMessageId)
        {
            _scheduleUnavailableReasonTextView.Visibility = ViewStates.Visible;
            _scheduleUnavailableReasonTextView.Text = GetString(resourceMessageId);
        }

        private void ShowShiftReplacementDialog()
        {
            // The dialog is built once and reused, and each later opening clears the previous
            // reason so it does not carry over.
            if (_shiftReplacementDialog == null)
            {
                var view = LayoutInflater.From(this).Inflate(Resource.Layout.layout_replacement_dialog, null);
                _txtReplacement = view.FindViewById<TextView>(Resource.Id.txtReplacement);
                _txtReason = view.FindViewById<TextView>(Resource.Id.txtReason);

                using (var alert = new AlertDialog.Builder(this))
                {
                    alert.SetView(view);
                    // The dialog is not cancelable, so it closes only through Yes, which sends the
                    // request, or No, which clears the shift to replace.
                    alert.SetCancelable(false);
                    alert.SetPositiveButton(GetString(Resource.String.yes), RequestReplacement)
                        .SetNegativeButton(GetString(Resource.String.no), ScheduleReplacementCanceled);
                    _shiftReplacementDialog = alert.Create();
                }
            }
            else
            {
                _txtReason.Text = string.Empty;
            }

            // Refreshed on every opening from the shift chosen by the long press.
            _txtReplacement.Text = ViewModel.ShiftToReplace.GetLongDisplayText();

            _shiftReplacementDialog.Show();
        }

        private void ScheduleReplacementCanceled(object sender, EventArgs e)
        {
            ViewModel.ShiftToReplace = null;
            _scheduleAvailableWeeksAdapter.NotifyDataSetChanged();
        }

        private void RequestReplacement(object sender, EventArgs e)
        {
            // Sends whatever the user typed, possibly empty text; completion arrives through
            // ReplacementRequestCompleted and redraws the list.
            ViewModel.RequestReplacement(_txtReason.Text);
        }

        private void ReloadData(object sender, EventArgs e)
        {
            _scheduleOverviewShiftsAdapter.NotifyDataSetChanged();
        }

        private void HandleReplacementResponse(EligibleReplacementShift eligibleReplacementShift)
        {
            // Every state other than Accepted gets the rejection message.
            bool isAcceptance = eligibleReplacementShift.ResponseState == ReplacementResponseState.Accepted;
            int messageResourceId = Resource.String.replacementAccepted;
            if (!isAcceptance)
            {
                messageResourceId = Resource.String.replacementRejected;
            }

            var message = string.Format(CultureInfo.CurrentUICulture, GetString(messageResourceId), eligibleReplacementShift.GetLongDisplayText());
            // The response is sent only after the user confirms; No does nothing.
            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(message, this, userConfirmed =>
            {
                if (userConfirmed)
                {
                    ViewModel.RespondToShift(eligibleReplacementShift);
                }
            });

            AlertDialog.Show();
        }

        private void ScheduleOverviewListviewLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // The row position indexes ViewModel.Shifts directly, so list rows must line up with
            // that collection. A replaceable shift and a replacement subscription are both
            // required.
            if (ViewModel.Shifts[e.Position].IsReplaceable && ViewModel.HasReplacementSubscription)
            {
                ViewModel.ShiftToReplace = ViewModel.Shifts[e.Position];
                ShowShiftReplacementDialog();
            }
        }

        private void ScheduleOverviewItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Only a requested replacement that carries a rejection reason, with a subscription,
            // opens the details screen; other taps are ignored.
            if (!(ViewModel.Shifts[e.Position] is RequestedReplacementShift requestedReplacement) 
                || !ViewModel.HasReplacementSubscription
                || !requestedReplacement.HasRejectionReason)
            {
                return;
            }

            ViewModel.DetailRequestedReplacementShift = requestedReplacement;
            NavigateToReplacementDetailsActivity();
        }

        private void NavigateToReplacementDetailsActivity()
        {
            using (var intent = new Intent(this, typeof(ReplacementDetailsActivity)))
            {
                // ReplacementDetailsActivity reads this JSON back from the same extra key.
                var replacementDetailString = JsonSerializer.Serialize(ViewModel.DetailRequestedReplacementShift);
                intent.PutExtra("SerializedReplacementDetails", replacementDetailString);
                StartActivityForResult(intent, RequestCode);
            }
        }

        private void NavigateToCalendarSettingsActivity(object sender, EventArgs e)
        {
            using (var intent = new Intent(this, typeof(CalendarOverviewActivity)))
            {
                StartActivityForResult(intent, RequestCode);
            }
        }
    }
}
