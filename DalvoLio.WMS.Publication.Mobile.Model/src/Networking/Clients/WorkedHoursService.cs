/*
 * Builds REST URLs for worked-hours data under a base address supplied by the caller. Each request
 * goes through the inherited OAuth2 GET call, which returns an HttpValuedResult of the contract
 * type. The list of periods is scoped by shop and employee, and the hours for one week by
 * employee, year and week.
 */
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.WebApi.Contract.WorkedHours;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    /// <summary>
    /// Client for the weeks with registered hours and the hours worked per day of one week.
    /// </summary>
    public class WorkedHoursService : BaseClient
    {
        /// <summary>
        /// The token is passed unchanged to BaseClient.
        /// </summary>
        public WorkedHoursService(string accessToken) : base(accessToken)
        {
        }

        public async Task<HttpValuedResult<AvailableWorkedHoursPeriods>> GetAvailableWorkedHours(string resourceApiBaseAddress, long shopId, long employeeId)
        {
            // The IDs are placed straight into the path, for example shop 3 and employee 42 give
            // /workedhours/shops/3/employees/42 after the base address.
            var requestUrl = $"{resourceApiBaseAddress}/workedhours/shops/{shopId}/employees/{employeeId}";

            return await PerformOAuth2GetCall<AvailableWorkedHoursPeriods>(requestUrl);
        }

        public async Task<HttpValuedResult<EmployeeWorkedHours>> GetEmployeeWorkedHours(string resourceApiBaseAddress, long employeeId, short year, byte week)
        {
            // Year and week are written without padding, so week 5 becomes the segment 5, not 05.
            var requestUrl = $"{resourceApiBaseAddress}/workedhours/employees/{employeeId}/{year}/{week}";

            return await PerformOAuth2GetCall<EmployeeWorkedHours>(requestUrl);
        }
    }
}
