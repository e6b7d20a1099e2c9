/*
 * Reads an employee's school schedules and registers a new one, both on the same
 * schoolSchedule/{employeeId}/ path, through BaseClient's OAuth2 helpers.
 */
using DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class SchoolScheduleService : BaseClient
    {
        public SchoolScheduleService(string accessToken) : base(accessToken)
        {

        }

        public async Task<HttpValuedResult<EmployeeSchoolSchedules>> GetEmployeeSchoolSchedules(string resourceApiBaseAddress, long employeeId)
        {
            var requestUrl = $"{resourceApiBaseAddress}/schoolSchedule/{employeeId}/";

            return await PerformOAuth2GetCall<EmployeeSchoolSchedules>(requestUrl);
        }

        public async Task<HttpValuedResult<EmployeeSchoolSchedules>> RegisterEmployeeSchedule(string resourceApiBaseAddress, long employeeId,EmployeeSchoolSchedule employeeSchoolSchedule)
        {
            var requestUrl = $"{resourceApiBaseAddress}/schoolSchedule/{employeeId}/";

            // One EmployeeSchoolSchedule goes out as the body, and the reply is read as the same
            // EmployeeSchoolSchedules type the GET returns.
            return await PerformOAuth2PostCall< EmployeeSchoolSchedule,EmployeeSchoolSchedules>(requestUrl, employeeSchoolSchedule);
        }
    }
}
