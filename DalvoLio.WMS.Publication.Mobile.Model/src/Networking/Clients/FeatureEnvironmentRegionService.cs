/*
 * Asks the resource API whether a named feature applies by sending the name in the path through
 * BaseClient's OAuth2 GET helper and reading back a bool.
 */
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    public class FeatureEnvironmentRegionService : BaseClient
    {
        public FeatureEnvironmentRegionService(string accessToken) : base(accessToken)
        {

        }

        public async Task<HttpValuedResult<bool>> IsFeatureApplicable(string resourceApiBaseAddress,string featureName)
        {
            // featureName is inserted unescaped, so characters such as '/' or spaces change the
            // path.
            var requestUrl = $"{resourceApiBaseAddress}/is-feature-applicable/{featureName}/";

            return await PerformOAuth2GetCall<bool>(requestUrl);
        }
    }
}
