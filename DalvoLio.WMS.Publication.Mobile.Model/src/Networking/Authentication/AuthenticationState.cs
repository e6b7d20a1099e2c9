namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication
{
    /// <summary>
    /// Holds the authenticator of the sign-in in progress, so that the activity receiving the
    /// redirect can complete it.
    /// </summary>
    public static class AuthenticationState
    {
        public static DalvoLioOAuth2Authenticator Authenticator { get; set; }
    }
}
