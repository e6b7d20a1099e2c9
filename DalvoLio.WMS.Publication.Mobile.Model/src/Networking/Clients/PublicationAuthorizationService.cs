/*
 * Calls the authorize path under the given base address with the constructor's token. It reduces
 * the JSON reply to the text of its access_token property, or passes any error code through
 * instead.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class PublicationAuthorizationService : BaseClient
    {
        private const string AccessTokenKey = "access_token";

        public PublicationAuthorizationService(string accessToken) : base(accessToken)
        {
        }

        public async Task<HttpValuedResult<string>> GetAuthorization(string resourceApiBaseAddress)
        {
            const string methodPath = "/AuthServer/connect/authorize";

            var requestUrl = $"{resourceApiBaseAddress}{methodPath}";

            var httpValuedResultObj = await PerformOAuth2GetCall<JObject>(requestUrl);
            // A non-null ErrorCode means failure. The returned result then carries only that code
            // and leaves Value unset.
            if (httpValuedResultObj.ErrorCode != null)
            {
                return new HttpValuedResult<string> {ErrorCode =  httpValuedResultObj.ErrorCode };
            }


            // Indexing the JObject by key and calling ToString gives the token as plain text,
            // without JSON quotes.
            return new HttpValuedResult<string>() { Value = httpValuedResultObj.Value[AccessTokenKey].ToString() };
        }
    }
}
