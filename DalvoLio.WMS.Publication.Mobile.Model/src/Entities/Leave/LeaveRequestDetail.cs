/*
 * A leave request as the app shows it, with helpers that tell whether remarks exist and that
 * format its span through the app's resource strings in the current culture.
 */
using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave
{
    /// <summary>
    /// One leave request with its state and remarks.
    /// </summary>
    public class LeaveRequestDetail
    {
        public long? MutationId { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateUntil { get; set; }
        public DurationType DurationType { get; set; }
        public RequestState State { get; set; }
        public bool IsMutatable { get; set; }
        public string EmployeeRemarks { get; set; }
        public string ManagerRemarks { get; set; }

        /// <summary>
        /// Whitespace-only remarks count as absent.
        /// </summary>
        public bool HasEmployeeRemarks
        {
            get { return !string.IsNullOrWhiteSpace(EmployeeRemarks); }
        }

        public bool HasManagerRemarks
        {
            get { return !string.IsNullOrWhiteSpace(ManagerRemarks); }
        }

        /// <summary>
        /// The dates of the request, followed by its times unless it lasts all day.
        /// </summary>
        public string FormattedDuration
        {
            get
            {
                // Both DateTimes go to one format string, which takes the date parts of DateFrom
                // and DateUntil.
                var dates = string.Format(CultureInfo.CurrentCulture, AppResource.DateSpanFormatText, DateFrom, DateUntil);
                if (DurationType == DurationType.AllDay)
                    return dates;

                // For ActiveTime and for None the same two DateTimes are formatted again for their
                // times, giving the dates followed by, e.g., "08:00 - 12:00".
                return dates + " " + string.Format(CultureInfo.CurrentCulture, AppResource.StartEndTimeFormat, DateFrom, DateUntil);
            }
        }
    }
}
