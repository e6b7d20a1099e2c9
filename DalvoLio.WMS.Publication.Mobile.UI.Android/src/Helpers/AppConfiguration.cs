using Android.Content;
using Android.OS;
using DalvoLio.WMS.Publication.Mobile.Model;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Authentication;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Device;
using Xamarin.Forms;

// The platform implementations that the view models get from the DependencyService.
[assembly: Dependency(typeof(AndroidEnvironmentSettingsProvider))]
[assembly: Dependency(typeof(AndroidPushNotificationManager))]
[assembly: Dependency(typeof(AndroidDeviceInfoService))]
[assembly: Dependency(typeof(AndroidAccountStore))]

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class AppConfiguration
    {
        private static bool _areMappingsRegistered;

        /// <summary>
        /// Runs at the start of every activity: initialises Xamarin.Forms, whose DependencyService
        /// finds the implementations registered above, and registers the AutoMapper maps once.
        /// </summary>
        public static void Setup(Context context, Bundle savedInstanceState)
        {
            Forms.Init(context, savedInstanceState);

            if (!_areMappingsRegistered)
            {
                AutoMapperConfig.RegisterMappings();
                _areMappingsRegistered = true;
            }
        }
    }
}
