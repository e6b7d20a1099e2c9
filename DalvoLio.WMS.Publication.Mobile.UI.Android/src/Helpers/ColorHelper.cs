/*
 * Gives the display colours for leave and replacement requests. Leave states map to fixed hex
 * colours, while replacement states pick one of three colour resources and resolve it through the
 * caller's context.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers
{
    public static class ColorHelper
    {
        /// <summary>
        /// Parsed from the hex string on every read, since the property has no backing field.
        /// </summary>
        public static Color DalvoLioColor => Color.ParseColor("#007AC3");

        /// <summary>
        /// Background of a leave request row in edit mode, behind its delete button.
        /// </summary>
        public static Color SelectedPendingColor => Color.ParseColor("#F39200");

        /// <summary>
        /// Any state without a case here gets grey.
        /// </summary>
        public static Color LeaveRequestColor(RequestState requestState)
        {
            switch (requestState)
            {
                case RequestState.Approved:
                    return Color.ParseColor("#2E9B47");
                case RequestState.Disapproved:
                    return Color.ParseColor("#D0021B");
                // Same value as SelectedPendingColor.
                case RequestState.Pending:
                    return Color.ParseColor("#F39200");
                default:
                    return Color.ParseColor("#9B9B9B");
            }
        }

        /// <summary>
        /// Rejected is red, accepted green and every other state orange, from the app's colours.
        /// </summary>
        public static Color ReplacementColor(ReplacementRequestState replacementRequestState, Context context)
        {
            var colorResourceId = Resource.Color.replacement_pending;
            if (replacementRequestState == ReplacementRequestState.Rejected)
            {
                colorResourceId = Resource.Color.replacement_rejected;
            }
            else if (replacementRequestState == ReplacementRequestState.Accepted)
            {
                colorResourceId = Resource.Color.replacement_accepted;
            }

            // ContextCompat.GetColor yields the resource colour as a packed ARGB int, which the
            // Color constructor unpacks.
            return new Color(ContextCompat.GetColor(context, colorResourceId));
        }
    }
}
