namespace DalvoLio.WMS.Publication.Mobile.Model.Entities
{
    /// <summary>
    /// Enum containg the different modules of the application which can be navigated to when a notification is received.
    /// </summary>
    public enum NotificationModule
    {
        /// <summary>
        /// The default value, meaning no navigation target.
        /// </summary>
        None,
        ScheduleOverview,
        WorkedHoursOverview
    }
}
