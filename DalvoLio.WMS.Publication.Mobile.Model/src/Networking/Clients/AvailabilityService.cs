/*
 * Wraps the availability endpoints of the resource API for one employee. Each method interpolates
 * the caller's base address and ids into a path and hands it to a BaseClient OAuth2 helper, which
 * uses the token given at construction. Get, add and update share one path and differ only in the
 * helper they call, while delete adds the entry id. Every call is typed to return the employee's
 * availability list.
 */
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class AvailabilityService : BaseClient
    {
        public AvailabilityService(string accessToken) : base(accessToken)
        {
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeAvailability>>> GetEmployeeAvailability(
            string resourceApiBaseAddress,
            long employeeId)
        {
            // With base address B and employeeId 42 this gives B/availability/42/. A trailing
            // slash on B would double the separator.
            var requestUrl = $"{resourceApiBaseAddress}/availability/{employeeId}/";

            return await PerformOAuth2GetCall<IEnumerable<EmployeeAvailability>>(requestUrl);
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeAvailability>>> AddEmployeeAvailability(
            string resourceApiBaseAddress,
            long employeeId,
            EmployeeAvailability newAvailability)
        {
            var requestUrl = $"{resourceApiBaseAddress}/availability/{employeeId}/";

            return await PerformOAuth2PostCall<EmployeeAvailability, IEnumerable<EmployeeAvailability>>(requestUrl, newAvailability);
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeAvailability>>> UpdateEmployeeAvailability(
            string resourceApiBaseAddress,
            long employeeId,
            EmployeeAvailability availability)
        {
            var requestUrl = $"{resourceApiBaseAddress}/availability/{employeeId}/";

            return await PerformOAuth2PutCall<EmployeeAvailability, IEnumerable<EmployeeAvailability>>(requestUrl, availability);
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeAvailability>>> DeleteEmployeeAvailability(
            string resourceApiBaseAddress,
            long employeeId,
            long employeeAvailabilityId)
        {
            // The entry to remove is named only in the path; the delete helper takes no body
            // argument.
            var requestUrl = $"{resourceApiBaseAddress}/availability/{employeeId}/{employeeAvailabilityId}/";

            return await PerformOAuth2DeleteCall<IEnumerable<EmployeeAvailability>>(requestUrl);
        }
    }
}
