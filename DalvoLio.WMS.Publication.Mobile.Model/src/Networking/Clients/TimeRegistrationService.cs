/*
 * Client for the employee's clock: a GET reads the status, and three POSTs clock in, start a break
 * or clock out, each answering with the resulting status. All four build their address from the
 * given base address and employee id and return BaseClient's result, so failures come back as an
 * error code or a functional message.
 */
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    /// <summary>
    /// Client for clocking in, pausing and clocking out; every call answers with the new status.
    /// </summary>
    public class TimeRegistrationService : BaseClient
    {
        public TimeRegistrationService(string accessToken) : base(accessToken)
        {
        }

        public async Task<HttpValuedResult<EmployeeClockTimeStatus>> GetStatusAsync(string resourceApiBaseAddress, long employeeId)
        {
            // The base address should have no trailing slash, or the path gets a double slash; for
            // employee 42 it ends in /timeregistration/42/status.
            var requestUrl = $"{resourceApiBaseAddress}/timeregistration/{employeeId}/status";

            return await PerformOAuth2GetCall<EmployeeClockTimeStatus>(requestUrl);
        }

        public Task<HttpValuedResult<EmployeeClockTimeStatus>> ClockInAsync(string resourceApiBaseAddress, long employeeId)
        {
            return PostClockAsync(resourceApiBaseAddress, employeeId, "clockin");
        }

        public Task<HttpValuedResult<EmployeeClockTimeStatus>> ClockPauseAsync(string resourceApiBaseAddress, long employeeId)
        {
            return PostClockAsync(resourceApiBaseAddress, employeeId, "pause");
        }

        public Task<HttpValuedResult<EmployeeClockTimeStatus>> ClockOutAsync(string resourceApiBaseAddress, long employeeId)
        {
            return PostClockAsync(resourceApiBaseAddress, employeeId, "clockout");
        }

        private async Task<HttpValuedResult<EmployeeClockTimeStatus>> PostClockAsync(string resourceApiBaseAddress, long employeeId, string action)
        {
            // For employee 42 and action "pause" the path ends in /timeregistration/42/pause.
            var requestUrl = $"{resourceApiBaseAddress}/timeregistration/{employeeId}/{action}";

            // Posts with no body, since BaseClient skips null content; TIn is object only to pick
            // the overload that deserializes the answered status.
            return await PerformOAuth2PostCall<object, EmployeeClockTimeStatus>(requestUrl, null);
        }
    }
}
