/*
 * Binds three buttons to view-model calls and shows each outcome through a completion event. These
 * events are subscribed only while the screen is resumed. A completed activation opens the
 * returned calendar link with a view intent. A revocation or a sent instruction mail ends in an
 * alert dialog that is kept in the inherited AlertDialog property.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Events;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Calendar;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Microsoft.AppCenter.Analytics;
using System;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Calendar
{
    /// <summary>
    /// Screen for the subscribable work calendar: activate opens the webcal link in the calendar
    /// app, revoke ends the link, and the setup instructions can be sent by e-mail.
    /// </summary>
    [Activity]
    public class CalendarOverviewActivity : BaseFragmentActivity<CalendarViewModel>
    {
        private Button _buttonActivateCalendar;
        private Button _buttonRevokeCalendar;
        private Button _buttonSendInstructions;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Calendar Overview");
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_calendar_overview);

            ViewModel = new CalendarViewModel();

            _buttonActivateCalendar = FindViewById<Button>(Resource.Id.btnCalendarActivate);
            _buttonRevokeCalendar = FindViewById<Button>(Resource.Id.btnCalendarRevoke);
            _buttonSendInstructions = FindViewById<Button>(Resource.Id.btnCalendarSendInstructions);

            // Each lambda reads ViewModel only when the button is tapped, and the result comes
            // back only through the completion events bound in OnResume.
            _buttonActivateCalendar.Click += (object sender, EventArgs e) => ViewModel.ActivateCalendar();
            _buttonRevokeCalendar.Click += (object sender, EventArgs e) => ViewModel.RevokeCalendar();
            _buttonSendInstructions.Click += (object sender, EventArgs e) => ViewModel.SendInstructionsEmail();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // These handlers are detached in OnPause, so a completion that arrives while the
            // screen is paused is not handled here.
            ViewModel.ActivateCalendarCompleted += ActivateCalendarCompleted;
            ViewModel.RevokeCalendarCompleted += RevokeCalendarCompleted;
            ViewModel.SendEmailInstructionsCompleted += SendEmailInstructionsCompleted;
        }

        protected override void OnPause()
        {
            ViewModel.ActivateCalendarCompleted -= ActivateCalendarCompleted;
            ViewModel.RevokeCalendarCompleted -= RevokeCalendarCompleted;
            ViewModel.SendEmailInstructionsCompleted -= SendEmailInstructionsCompleted;
            base.OnPause();
        }

        /// <summary>
        /// The webcal link goes to the system, which lets the calendar app subscribe to it.
        /// </summary>
        private void ActivateCalendarCompleted(object sender, EventArgs e)
        {
            // The cast expects the view model to raise this event with CalendarActivatedEventArgs;
            // any other argument type throws InvalidCastException.
            var args = (CalendarActivatedEventArgs)e;
            // The .NET Uri is converted to an Android Uri through its absolute form, because the
            // view intent needs the Android type.
            var uri = global::Android.Net.Uri.Parse(args.CalendarUri.AbsoluteUri);
            // The using block disposes the intent's managed wrapper once StartActivity has passed
            // the request on.
            using (var intent = new Intent(Intent.ActionView, uri))
            {
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Shows the server's message, or the plain confirmation when the server gave none.
        /// </summary>
        private void RevokeCalendarCompleted(object sender, EventArgs e)
        {
            var args = (CalendarRevokedEventArgs)e;
            // A message that is only whitespace counts as none, so a FunctionalMessage of a few
            // spaces shows the CalendarRevoked string instead.
            var message = string.IsNullOrWhiteSpace(args.FunctionalMessage) ? GetString(Resource.String.CalendarRevoked) : args.FunctionalMessage;
            AlertDialog = AlertDialogHelper.GetAlertDialog(message, this);
            AlertDialog.Show();
        }

        private void SendEmailInstructionsCompleted(object sender, EventArgs e)
        {
            // Unlike revocation, this always shows the fixed string and never any text from the
            // server.
            AlertDialog = AlertDialogHelper.GetAlertDialog(Resource.String.CalendarInstructionsSent, this);
            AlertDialog.Show();
        }
    }
}
