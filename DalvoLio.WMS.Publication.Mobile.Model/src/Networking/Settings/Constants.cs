/*
 * Fixed app-wide values: the OAuth2 client id, a help page per language, the feedback mail address
 * and the names of the deep link targets.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings
{
    public static class Constants
    {
        public const string OAuth2ClientId = "YOUR_OAUTH2_CLIENT_ID";
        public const string FaqDutch = "https://www.wfm-portal.example/support";
        public const string FaqEnglish = "https://www.wfm-portal.example/en/support";
        public const string FaqGerman = "https://www.wfm-portal.example/de/support";
        public const string FeedbackMailAddress = "feedback@wfm-portal.example";

        #region Deeplinks

        public const string DeeplinkScheduleOverview = "schedule-overview";
        public const string DeeplinkLeaveRequests = "leave-requests";
        public const string DeeplinkAvailability = "availability";
        /// <summary>
        /// Lists the three deep link names in declaration order; a new deep link constant must be
        /// added here as well.
        /// </summary>
        public static readonly string[] Deeplinks = new[] { DeeplinkScheduleOverview, DeeplinkLeaveRequests, DeeplinkAvailability };

        #endregion
    }
}
