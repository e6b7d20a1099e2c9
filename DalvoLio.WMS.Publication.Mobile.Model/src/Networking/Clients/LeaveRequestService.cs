/*
 * Reads, registers and deletes leave requests for an employee within a shop through BaseClient's
 * OAuth2 helpers. Every call, including the GET, is typed to return a single EmployeeLeaveRequest
 * rather than a list. Reading and registering use the same shop/employee path, and deleting
 * appends the mutation id to it.
 */
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class LeaveRequestService : BaseClient
    {
        public LeaveRequestService(string accessToken) : base(accessToken)
        {
        }

        public async Task<HttpValuedResult<EmployeeLeaveRequest>> GetEmployeeLeaveRequests(string resourceApiBaseAddress,long shopId,long employeeId)
        {
            var requestUrl = $"{resourceApiBaseAddress}/leaveRequest/{shopId}/{employeeId}/";

            return await PerformOAuth2GetCall<EmployeeLeaveRequest>(requestUrl);
        }

        public async Task<HttpValuedResult<EmployeeLeaveRequest>> DeleteEmployeeLeaveRequest(string resourceApiBaseAddress, long shopId, long employeeId, long mutationId)
        {
            // Shop 3, employee 42 and mutation 900 give B/leaveRequest/3/42/900/.
            var requestUrl = $"{resourceApiBaseAddress}/leaveRequest/{shopId}/{employeeId}/{mutationId}/";

            return await PerformOAuth2DeleteCall<EmployeeLeaveRequest>(requestUrl);
        }

        public async Task<HttpValuedResult<EmployeeLeaveRequest>> RegisterLeaveRequest(string resourceApiBaseAddress,
            long shopId, long employeeId, LeaveRequestRegistration leaveRequestRegistration)
        {
            var requestUrl = $"{resourceApiBaseAddress}/leaveRequest/{shopId}/{employeeId}/";

            // The registration object is the posted body, and the reply is read as the resulting
            // EmployeeLeaveRequest.
            return await PerformOAuth2PostCall<LeaveRequestRegistration,EmployeeLeaveRequest>(requestUrl, leaveRequestRegistration);
        }
    }
}
