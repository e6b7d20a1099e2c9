using System.Net.Http;
using System.Threading.Tasks;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    /// <summary>
    /// Contains methods to connect to a calendar resource (activate, revoke token, send instructions).
    /// </summary>
    public interface ICalendarService
    {
        /// <summary>
        /// Activates a calendar.
        /// </summary>
        /// <param name="resourceApiBaseAddress">Url of the resource.</param>
        /// <param name="suiteEmployeeId">Id of the employee.</param>
        /// <returns>The result.</returns>
        Task<HttpValuedResult<System.Guid>> ActivateEmployeeCalendar(string resourceApiBaseAddress, long suiteEmployeeId);

        /// <summary>
        /// Revokes a calendar's token.
        /// </summary>
        /// <param name="resourceApiBaseAddress">Url of the resource.</param>
        /// <param name="suiteEmployeeId">Id of the employee.</param>
        /// <returns>The result.</returns>
        Task<HttpValuedResult<HttpResponseMessage>> RevokeEmployeeCalendar(string resourceApiBaseAddress, long suiteEmployeeId);

        /// <summary>
        /// Sends instructions to activate a calendar.
        /// </summary>
        /// <param name="resourceApiBaseAddress">Url of the resource.</param>
        /// <param name="suiteEmployeeId">Id of the employee.</param>
        /// <param name="language">The language of the user.</param>
        /// <returns>The result.</returns>
        Task<HttpResult> SendEmailInstructions(string resourceApiBaseAddress, long suiteEmployeeId, string language);
    }
}
