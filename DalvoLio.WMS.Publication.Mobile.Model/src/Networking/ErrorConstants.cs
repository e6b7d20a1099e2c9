/*
 * Integer error codes used by the networking code; being const, each value is copied into calling
 * code at compile time, so changing a number requires rebuilding that code.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking
{
    /// <summary>
    /// Integer constants indicating a specific error.
    /// </summary>
    public static class ErrorConstants{
        public const int AuthenticationFailed = 1;
        public const int NoNetworkConnection = 2;
        public const int HostNotReachable = 3;
        public const int UserUnknown = 4;
        public const int OperationTimeout = 5;
        public const int ShopUnknown = 6;
        public const int OverlappingSchoolShiftWithinDay = 7;
        public const int OverlappingAvailabilitiesWithinDay = 8;

        public const int UnknownError = 9999;
    }
}
