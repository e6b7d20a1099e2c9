using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule
{
    /// <summary>
    /// A published shift or break; the ids tell which task, department and shop it is worked for.
    /// </summary>
    public class Shift
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsPause { get; set; }
        public long TaskId { get; set; }
        public string TaskDescription { get; set; }
        public string Department { get; set; }
        public long DepartmentOrganizationLinkIdWorkedFor { get; set; }
        public long ShopOrganizationLinkIdWorkedFor { get; set; }
        public string ShopDescriptionWorkedFor { get; set; }
        public bool IsReplaceable { get; set; }

        /// <summary>
        /// Returns the abbreviated weekday of the start, e.g. "Mon".
        /// </summary>
        public string GetWeekday()
        {
            return StartTime.ToString("ddd", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns the start and end time, e.g. "08:00 - 12:00".
        /// </summary>
        public string GetDisplayText()
        {
            return string.Format(CultureInfo.CurrentCulture, AppResource.StartEndTimeFormat, StartTime, EndTime);
        }

        /// <summary>
        /// Returns the task, followed by the shop it is worked for when one is given.
        /// </summary>
        public string GetTaskAndShopDescription()
        {
            return string.IsNullOrWhiteSpace(ShopDescriptionWorkedFor)
                ? TaskDescription
                : $"{TaskDescription} - {ShopDescriptionWorkedFor}";
        }
    }
}
