namespace DalvoLio.WMS.Publication.Mobile.Model
{
    /// <summary>
    /// Helper class containing shared constant properties used across multiple viewmodels.
    ///
    /// Do NOT abuse this class as just a wrapper around UI specific values! Only put constant values here that are intrinsic to logic that
    /// belongs in the model project (e.g a constant telling the viewmodel from which module a message originated, no need to pass a viewmodel instance or a constant defining an
    /// API integer value).
    /// </summary>
    public static class ViewModelConstants
    {
        /// <summary>
        /// Names the sending module in messages, so sender and receiver must use this same string.
        /// </summary>
        public const string NotificationModule = "NotificationModule";
        /// <summary>
        /// Key string; changing it loses any value already stored under the old key.
        /// </summary>
        public const string DoNotShowSchoolScheduleNotice = "DoNotShowSchoolScheduleNotice";
        /// <summary>
        /// Time values are expected in steps of this many minutes.
        /// </summary>
        public const int SupportedMinuteIntervals = 15;
    }
}
