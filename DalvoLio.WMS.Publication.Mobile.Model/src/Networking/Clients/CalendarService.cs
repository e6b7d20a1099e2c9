/*
 * Builds calendar requests for an employee id and sends them through BaseClient's OAuth2 helpers.
 * Activation is read back as a Guid, revocation as a raw HttpResponseMessage, and sending
 * instructions yields only an HttpResult. The class also implements ICalendarService, so callers
 * may hold it through that interface.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients {
    public class CalendarService : BaseClient, ICalendarService {
        public CalendarService(string accessToken) : base(accessToken) {
        }

        public async Task<HttpValuedResult<Guid>> ActivateEmployeeCalendar(string resourceApiBaseAddress, long suiteEmployeeId) {
            string requestUrl = $@"{resourceApiBaseAddress}/calendar/activate/{suiteEmployeeId}";
            return await PerformOAuth2GetCall<Guid>(requestUrl);
        }

        public async Task<HttpValuedResult<HttpResponseMessage>> RevokeEmployeeCalendar(string resourceApiBaseAddress, long suiteEmployeeId) {
            string requestUrl = $@"{resourceApiBaseAddress}/calendar/revoke/{suiteEmployeeId}";
            return await PerformOAuth2DeleteCall<HttpResponseMessage>(requestUrl);
        }

        public async Task<HttpResult> SendEmailInstructions(string resourceApiBaseAddress, long suiteEmployeeId, string language) {
            string requestUrl = $@"{resourceApiBaseAddress}/calendar/instructions/{suiteEmployeeId}/send";
            // The language string itself is the posted body. With employee 7 the target is
            // B/calendar/instructions/7/send.
            return await PerformOAuth2PostCall<string>(requestUrl, language);
        }
    }
}
