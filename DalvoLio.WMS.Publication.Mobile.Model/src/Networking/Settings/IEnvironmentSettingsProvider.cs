namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings
{
    /// <summary>
    /// Defines methods used to provide the mobile application the environment settings.
    /// </summary>
    public interface IEnvironmentSettingsProvider
    {
        /// <summary>
        /// Gets the environment settings.
        /// </summary>
        /// <returns>The environment settings</returns>
        EnvironmentSettings GetEnvironmentSettings();
    }
}
