using Android.App;
using Android.Content;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class DatePickerDialogExtensions
    {
        /// <summary>
        /// Shows the dialog with its buttons in the app's colour.
        /// </summary>
        public static void ShowWithDalvoLioDefaults(this DatePickerDialog datePickerDialog)
        {
            datePickerDialog.Show();
            datePickerDialog.GetButton((int)DialogButtonType.Positive).SetTextColor(ColorHelper.DalvoLioColor);
            datePickerDialog.GetButton((int)DialogButtonType.Negative).SetTextColor(ColorHelper.DalvoLioColor);
        }
    }
}
