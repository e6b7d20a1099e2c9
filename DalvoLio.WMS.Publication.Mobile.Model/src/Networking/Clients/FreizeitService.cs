/*
 * Client for an employee's Freizeit entries on the resource API. Add, update and delete are each
 * typed to return the full EmployeeFreizeit list, the same type the GET returns. Add and update
 * target the same path and differ only in the BaseClient helper they call, while delete names the
 * entry in an extra segment. A separate call reads a single DateTime for the employee.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.WebApi.Contract.Freizeit;
using System;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class FreizeitService : BaseClient
    {
        public FreizeitService(string accessToken) : base(accessToken)
        {

        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeFreizeit>>> GetEmployeeFreizeit(string resourceApiBaseAddress,long employeeId)
        {
            var requestUrl = $"{resourceApiBaseAddress}/freizeit/{employeeId}/";

            return await PerformOAuth2GetCall<IEnumerable<EmployeeFreizeit>>(requestUrl);
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeFreizeit>>> AddFreizeit(string resourceApiBaseAddress,
            long employeeId, EmployeeFreizeit newFreizeit)
        {
            var requestUrl = $"{resourceApiBaseAddress}/freizeit/{employeeId}/";

            return await PerformOAuth2PostCall<EmployeeFreizeit,IEnumerable<EmployeeFreizeit>>(requestUrl, newFreizeit);
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeFreizeit>>> UpdateFreizeit(string resourceApiBaseAddress,
            long employeeId, EmployeeFreizeit freizeit)
        {
            var requestUrl = $"{resourceApiBaseAddress}/freizeit/{employeeId}/";

            return await PerformOAuth2PutCall<EmployeeFreizeit, IEnumerable<EmployeeFreizeit>>(requestUrl, freizeit);
        }

        public async Task<HttpValuedResult<IEnumerable<EmployeeFreizeit>>> DeleteFreizeit(string resourceApiBaseAddress, long employeeId, long freizeitId)
        {
            // For employee 42 and entry 9 this gives B/freizeit/42/9/.
            var requestUrl = $"{resourceApiBaseAddress}/freizeit/{employeeId}/{freizeitId}/";

            return await PerformOAuth2DeleteCall<IEnumerable<EmployeeFreizeit>>(requestUrl);
        }

        public async Task<HttpValuedResult<DateTime>> GetEmployeeFirstMutationDate(string resourceApiBaseAddress,long employeeId)
        {
            // Unlike the other paths here, this one has no trailing slash:
            // B/freizeit/42/firstmutationdate.
            var requestUrl = $"{resourceApiBaseAddress}/freizeit/{employeeId}/firstmutationdate";

            return await PerformOAuth2GetCall<DateTime>(requestUrl);
        }
    }
}
