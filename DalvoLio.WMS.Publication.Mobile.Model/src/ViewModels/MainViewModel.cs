/*
 * On construction, checks whether the stored login is still valid at the current local time and,
 * if it is not, unregisters all push notifications through the platform-resolved manager.
 * PostAppInfo then reports the device info for the logged-in employee.
 */
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification;
using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        #region Fields

        private readonly PushNotificationManager _pushNotificationManager;

        #endregion Fields

        #region Constructors

        public MainViewModel()
        {
            // Evaluated once here; PostAppInfo relies on this stored value rather than checking
            // the login again.
            IsUserLoggedIn = UserAccount.IsLoggedIn(DateTime.Now);

            _pushNotificationManager = Xamarin.Forms.DependencyService.Get<PushNotificationManager>();
            if (!IsUserLoggedIn)
                _pushNotificationManager.UnregisterAll();
        }

        #endregion Constructors

        #region Properties

        public bool IsUserLoggedIn { get; private set; }

        #endregion Properties

        #region Methods

        public async void PostAppInfo()
        {
            // Does nothing when the user was logged out at construction, because there is no
            // access token to send.
            if (IsUserLoggedIn)
            {
                var userService = new Networking.Clients.UserService(UserAccount.AccessToken);
                var clientCode = UserAccount.Payload.ClientCode;
                var info = Xamarin.Forms.DependencyService.Get<Networking.Device.DeviceInfoService>().RetrieveDeviceInfo();
                await userService.PostEmployeeAppVersionAsync(PublicationUrl, EmployeeId.Value, info);
            }
        }

        #endregion Methods
    }
}
