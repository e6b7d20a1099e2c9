/*
 * Turns an employee's calendar feed on or off and asks the server to email setup instructions,
 * through the calendar service. Each async void action checks the employee, marks IsBusy around
 * the server call only, and on a valid result raises a completion event. Activation builds a
 * webcal URI from the publication URL and the value the service returns and passes it in
 * CalendarActivatedEventArgs. Revocation passes the server's functional message in
 * CalendarRevokedEventArgs.
 */
using System;
using System.Globalization;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.Events;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Calendar
{
    public class CalendarViewModel : BaseViewModel
    {
        private readonly CalendarService _calendarService;

        public CalendarViewModel()
        {
            _calendarService = new CalendarService(UserAccount.AccessToken);
        }

        public event EventHandler ActivateCalendarCompleted;

        public event EventHandler RevokeCalendarCompleted;

        public event EventHandler SendEmailInstructionsCompleted;

        public async void ActivateCalendar()
        {
            // The employee is checked before IsBusy is set here, so this method does not set
            // IsBusy when the check fails.
            if (!ValidateEmployee()) return;

            IsBusy = true;

            var result = await _calendarService.ActivateEmployeeCalendar(PublicationUrl, (long)EmployeeId);

            // Cleared before ValidateResult, so IsBusy is false whether or not the result is
            // valid.
            IsBusy = false;

            if (ValidateResult(result))
            {
                var url = new Uri(PublicationUrl);
                // Joins the host and the path-and-query of PublicationUrl, which drops its scheme
                // and port, then appends /calendar/retrieve/ and the returned value.
                var separateCalendarUrl = string.Format("{0}{1}/calendar/retrieve/{2}", url.Host, url.PathAndQuery, result.Value);
                // The whole joined string goes into Host, and the scheme is set to webcal.
                var uriBuilder = new UriBuilder
                {
                    Host = separateCalendarUrl,
                    Scheme = "webcal"
                };

                // ActivateCalendarCompleted is a plain EventHandler, so handlers must cast
                // EventArgs to CalendarActivatedEventArgs to read the URI.
                var args = new CalendarActivatedEventArgs(uriBuilder.Uri);

                OnActivateCalendarCompleted(args);
            }
        }

        public async void RevokeCalendar()
        {
            if (!ValidateEmployee()) return;

            IsBusy = true;

            var result = await _calendarService.RevokeEmployeeCalendar(PublicationUrl, (long)EmployeeId);

            IsBusy = false;

            if (ValidateResult(result))
            {
                OnRevokeCalendarCompleted(result.FunctionalMessage);
            }
        }

        public async void SendInstructionsEmail()
        {
            if (!ValidateEmployee()) return;

            IsBusy = true;

            // Holds the two-letter ISO language code of the current UI culture, e.g. "de" for a
            // German UI, and this is what the service receives.
            var countryCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            var result = await _calendarService.SendEmailInstructions(PublicationUrl, (long)EmployeeId, countryCode);

            IsBusy = false;

            if (ValidateResult(result))
            {
                OnSendEmailInstructionsCompleted();
            }
        }

        protected virtual void OnActivateCalendarCompleted(CalendarActivatedEventArgs args)
        {
            if (ActivateCalendarCompleted != null)
            {
                ActivateCalendarCompleted(this, args);
            }
        }

        protected virtual void OnRevokeCalendarCompleted(string functionalMessage)
        {
            // As with activation, handlers must cast to CalendarRevokedEventArgs to read the
            // message.
            var args = new CalendarRevokedEventArgs(functionalMessage);

            if (RevokeCalendarCompleted != null)
            {
                RevokeCalendarCompleted(this, args);
            }
        }

        protected virtual void OnSendEmailInstructionsCompleted()
        {
            if (SendEmailInstructionsCompleted != null)
            {
                SendEmailInstructionsCompleted(this, EventArgs.Empty);
            }
        }
    }
}
