/*
 * Fetches one EmployeeLeaveBalance for a shop and employee through BaseClient's OAuth2 GET helper,
 * using the token passed at construction.
 */
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance;
using System.Threading.Tasks;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class LeaveBalanceService : BaseClient
    {
        public LeaveBalanceService(string accessToken) : base(accessToken)
        {
        }

        public async Task<HttpValuedResult<EmployeeLeaveBalance>> GetEmployeeLeaveBalance(string resourceApiBaseAddress, long shopId, long employeeId)
        {
            // The shop id comes before the employee id, so shop 3 and employee 42 give
            // B/leaveBalanceIncludingDays/3/42/.
            var requestUrl = $"{resourceApiBaseAddress}/leaveBalanceIncludingDays/{shopId}/{employeeId}/";

            return await PerformOAuth2GetCall<EmployeeLeaveBalance>(requestUrl);
        }

    }
}
