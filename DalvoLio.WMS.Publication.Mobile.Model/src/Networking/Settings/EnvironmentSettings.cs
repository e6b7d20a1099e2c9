/*
 * Per-environment configuration: the identity endpoint, the notification hub connection string and
 * path, and the per-platform app secrets.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings
{
    public class EnvironmentSettings
    {
        public string PublicationIdentityEndpoint { get; set; }
        public string AzureNotificationHubConnectionString { get; set; }
        public string AzureNotificationHubPath { get; set; }
        public string AppCenterAppSecretAndroid { get; set; }
        public string AppCenterAppSecretiOS { get; set; }
    }
}
