/*
 * Data holder describing this installation for the server: its persistent device token, app name
 * and versions, operating system name and version, and device model, as filled in by
 * DeviceInfoService.RetrieveDeviceInfo.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Device
{
    public class DeviceInfo
    {
        public string Token { get; set; }
        public string AppName { get; set; }
        public string AppFunctionalVersion { get; set; }
        public string AppTechnicalVersion { get; set; }
        public string OperatingSystemName { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string DeviceModel { get; set; }
    }
}
