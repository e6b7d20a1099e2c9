using System;
using Xamarin.Auth;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication
{
    /// <summary>
    /// The app's OAuth2 implicit-flow authenticator: the sign-in page opens outside the app and
    /// the redirect comes back on the app's own scheme.
    /// </summary>
    public class DalvoLioOAuth2Authenticator : OAuth2Authenticator
    {
        public DalvoLioOAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
            : base(clientId, scope, authorizeUrl, redirectUrl, null, true)
        {
        }
    }
}
