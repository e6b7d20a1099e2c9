/*
 * Reads schedule data through BaseClient's OAuth2 GET helper. It fetches the schedules available
 * to an employee at a shop organization link, and the employee's own schedule for a year and week.
 */
using DalvoLio.WMS.Publication.WebApi.Contract.Schedule;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class ScheduleService : BaseClient
    {
        public ScheduleService(string accessToken) : base(accessToken)
        {
        }
        
        public async Task<HttpValuedResult<AvailableSchedules>> GetAvailableSchedules(string resourceApiBaseAddress,
            long shopOrganizationLinkId, long employeeId)
        {
            var requestUrl = $"{resourceApiBaseAddress}/schedule/shops/{shopOrganizationLinkId}/employees/{employeeId}";

            return await PerformOAuth2GetCall<AvailableSchedules>(requestUrl);
        }

        public async Task<HttpValuedResult<EmployeeSchedule>> GetEmployeeSchedules(string resourceApiBaseAddress,  long employeeId, short year, short week)
        {
            // The last segment is the literal {true}, which always renders as "True". Week 12 for
            // employee 42 in year Y therefore requests B/schedule/employees/42/Y/12/True.
            var requestUrl = $"{resourceApiBaseAddress}/schedule/employees/{employeeId}/{year}/{week}/{true}";

            return await PerformOAuth2GetCall<EmployeeSchedule>(requestUrl);
        }

    }
}
