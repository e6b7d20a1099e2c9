using System;
using System.Globalization;
using Android.App;
using Android.Content;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    /// <summary>
    /// Builds the app's alert dialogs; the caller shows them.
    /// </summary>
    public static class AlertDialogHelper
    {
        private const string ErrorStringPrefix = "error_";

        /// <summary>
        /// The message is the string named error_{code}; a code without one gets the general error
        /// text.
        /// </summary>
        public static AlertDialog GetErrorDialog(int errorCode, Context context)
        {
            var field = typeof(Resource.String).GetField(ErrorStringPrefix + errorCode.ToString(CultureInfo.InvariantCulture));
            var messageResourceId = field != null ? (int)field.GetValue(null) : Resource.String.error_general;

            return GetAlertDialog(context.GetString(messageResourceId), context.GetString(Resource.String.error_title), context, true, null);
        }

        public static AlertDialog GetAlertDialog(int messageResourceId, Context context)
        {
            return GetAlertDialog(context.GetString(messageResourceId), context);
        }

        public static AlertDialog GetAlertDialog(string message, Context context)
        {
            return GetAlertDialog(message, null, context, true, null);
        }

        /// <summary>
        /// One OK button, which runs onConfirmed when given. A dialog that is not cancelable can
        /// only be left through that button.
        /// </summary>
        public static AlertDialog GetAlertDialog(string message, string title, Context context, bool cancelable, Action onConfirmed)
        {
            using (var builder = new AlertDialog.Builder(context))
            {
                if (!string.IsNullOrEmpty(title))
                {
                    builder.SetTitle(title);
                }

                builder.SetMessage(message);
                builder.SetCancelable(cancelable);
                builder.SetPositiveButton(context.GetString(Resource.String.ok), (sender, args) => onConfirmed?.Invoke());
                return builder.Create();
            }
        }

        public static AlertDialog GetYesNoAlertDialog(int messageResourceId, Context context, Action<bool> userConfirmed)
        {
            return GetYesNoAlertDialog(context.GetString(messageResourceId), context, userConfirmed);
        }

        /// <summary>
        /// Yes calls back with true, no with false.
        /// </summary>
        public static AlertDialog GetYesNoAlertDialog(string message, Context context, Action<bool> userConfirmed)
        {
            using (var builder = new AlertDialog.Builder(context))
            {
                builder.SetMessage(message);
                builder.SetPositiveButton(context.GetString(Resource.String.yes), (sender, args) => userConfirmed(true));
                builder.SetNegativeButton(context.GetString(Resource.String.no), (sender, args) => userConfirmed(false));
                return builder.Create();
            }
        }
    }
}
