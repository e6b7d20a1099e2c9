/*
 * Asks the identity service for a renewed access token and hands it back as a string result. The
 * identity endpoint comes from the environment settings, which are resolved through the
 * Xamarin.Forms dependency service on every call. The GET request goes through the base client,
 * which holds the token given to the constructor. The caller receives either an error code or the
 * new token string.
 */
using System.Net.Http;
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class AccessTokenRenewService : BaseClient
    {
        public AccessTokenRenewService(string accessToken) : base(accessToken)
        {
        }

        private const string AccessTokenKey = "access_token";

        public async Task<HttpValuedResult<string>> Renew()
        {
            var identityEndpoint = DependencyService.Get<IEnvironmentSettingsProvider>().GetEnvironmentSettings().PublicationIdentityEndpoint;
            // The path is appended directly onto the endpoint, so the endpoint must end with a
            // slash, as the endpoints built in EnvironmentSettingsProvider do.
            var requestUri = $"{identityEndpoint}connect/v2/accessTokenRenew";
            var httpResult = await this.PerformOAuth2GetCall<JObject>(requestUri);

            // Only the error code is copied into the failure result, and Value is left null.
            if (httpResult.ErrorCode.HasValue)
            {
                return new HttpValuedResult<string>
                {
                    ErrorCode = httpResult.ErrorCode
                };
            }

            return new HttpValuedResult<string>
            {
                Value = httpResult.Value[AccessTokenKey].ToString()
            };
        }
    }
}
