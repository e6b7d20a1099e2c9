/*
 * Holds the string keys used to put values into intents and read them back when passing data
 * between activities; each key equals its own constant name. The availability screen reads its
 * returned list under SerializedAvailabilities, so the sender and receiver must use the same
 * constant.
 */
namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Common
{
    public static class DataExchangeConstants
    {
        public const string EmailAddress = nameof(EmailAddress);
        public const string InviteCode = nameof(InviteCode);

        public const string SerializedLeaveBalanceViewModel = nameof(SerializedLeaveBalanceViewModel);
        public const string SerializedLeaveRequestViewModel = nameof(SerializedLeaveRequestViewModel);
        public const string SerializedSchoolPatterns = nameof(SerializedSchoolPatterns);
        public const string SerializedAvailabilities = nameof(SerializedAvailabilities);
        public const string SerializedLeaveRequestDetails = nameof(SerializedLeaveRequestDetails);
        public const string SerializedReplacementDetails = nameof(SerializedReplacementDetails);
        public const string SerializedFreizeit = nameof(SerializedFreizeit);
    }
}
