/*
 * Answers the base DeviceInfoService's queries from the installed package and the phone's build
 * values, with the operating system name fixed as Android.
 */
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Device;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Device
{
    /// <summary>
    /// Reads the app and device details from the package and the build of the phone.
    /// </summary>
    public class AndroidDeviceInfoService : DeviceInfoService
    {
        /// <summary>
        /// Read again from the package manager on each access; flag 0 asks for no optional
        /// sections, which the version name and code do not need.
        /// </summary>
        private static PackageInfo PackageInfo => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);

        protected override string RetrieveAppFunctionalVersion()
        {
            return PackageInfo.VersionName;
        }

        protected override string RetrieveAppTechnicalVersion()
        {
            // Invariant culture keeps the integer code in plain digits whatever the phone's
            // locale.
            return PackageInfo.VersionCode.ToString(CultureInfo.InvariantCulture);
        }

        protected override string RetrieveOperatingSystemVersion()
        {
            return Build.VERSION.Release;
        }

        protected override string RetrieveDeviceModel()
        {
            return Build.Model;
        }

        protected override string RetrieveAppName()
        {
            return Application.Context.ApplicationInfo.LoadLabel(Application.Context.PackageManager);
        }

        protected override string RetrieveOperatingSystemName()
        {
            return "Android";
        }
    }
}
