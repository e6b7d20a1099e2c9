/*
 * Reads and submits shift replacements for an employee at a shop link in a given year and week.
 * All three calls share the path shopLinkId/employeeId/year/week. Registering posts the shift and
 * gets back only an HttpResult. Responding to an eligible request adds accept/{flag} to the path
 * and reads back the updated EmployeeReplacement.
 */
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.WebApi.Contract.Replacement;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class ReplacementService : BaseClient
    {
        public ReplacementService(string accessToken) : base(accessToken)
        {

        }

        public async Task<HttpValuedResult<EmployeeReplacement>> GetEmployeeReplacement(string resourceApiBaseAddress ,long shopLinkId,long employeeId,short year,short week)
        {
            var requestUrl = $"{resourceApiBaseAddress}/replacement/{shopLinkId}/{employeeId}/{year}/{week}";

            return await PerformOAuth2GetCall<EmployeeReplacement>(requestUrl);
        }

        public async Task<HttpResult> RegisterEmployeeReplacement(string resourceApiBaseAddress, long shopLinkId, long employeeId,
            short year, short week, EmployeeReplacementShift employeeReplacementShift)
        {
            var requestUrl = $"{resourceApiBaseAddress}/replacement/{shopLinkId}/{employeeId}/{year}/{week}";

            // This uses the non-generic helper, so the shift is posted but no typed value is read
            // from the reply.
            return await PerformOAuth2PostCall(requestUrl, employeeReplacementShift);
        }

        public async Task<HttpValuedResult<EmployeeReplacement>> RespondToEligibleRequest(string resourceApiBaseAddress,
            long shopLinkId, long employeeId, short year, short week, bool accept, EmployeeReplacementShift employeeReplacementShift)
        {
            // A bool interpolates as "True" or "False". Accepting week 12 for shop link 5 and
            // employee 42 in year Y therefore ends the path in /5/42/Y/12/accept/True.
            var requestUrl = $"{resourceApiBaseAddress}/replacement/{shopLinkId}/{employeeId}/{year}/{week}/accept/{accept}";

            return await PerformOAuth2PostCall<EmployeeReplacementShift,EmployeeReplacement>(requestUrl, employeeReplacementShift);
        }
    }
}
