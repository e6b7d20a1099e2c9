/*
 * Reports device information for an employee by posting a DeviceInfo to the v2 version path under
 * the given publication URL.
 */
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Device;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class UserService : BaseClient
    {
        public UserService(string accessToken) : base(accessToken)
        {

        }


        public async Task PostEmployeeAppVersionAsync(
            string publicationUrl,
            long employeeId,
            DeviceInfo deviceInfo)
        {
            var requestUrl = $"{publicationUrl}/user/{employeeId}/v2/version";

            // The helper's result is awaited but not returned, so callers see only completion or
            // an exception.
            await PerformOAuth2PostCall(requestUrl, deviceInfo);
        }
    }

}
