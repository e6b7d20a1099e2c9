/*
 * Stores the caller's flag under the "DoNotShowSchoolScheduleNotice" setting, the key
 * OverviewViewModel reads to decide whether the notice is shown.
 */
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;

namespace DalvoLio.WMS.Publication.Mobile.Model.ViewModels.SchoolSchedule
{
    public class NoticeViewModel : BaseViewModel
    {
        public void SetSchoolScheduleNotice(bool showSchoolSchedule)
        {
            AppSettings.SettingsManager.AddOrUpdateValue("DoNotShowSchoolScheduleNotice", showSchoolSchedule);
        }
    }
}
