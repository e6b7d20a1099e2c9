using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities
{
    /// <summary>
    /// Enum containing the different sections/features of the app
    /// </summary>
    [Flags]
    public enum Features
    {
        /// <summary>
        /// Each member is a distinct power of two so features combine with bitwise OR; new members
        /// need the next unused bit.
        /// </summary>
        None = 0,
        General = 1,
        Schedule = 2,
        Leave = 4,
        SchoolSchedule = 8,
        Replacement = 16,
        Availability = 32,
        Freizeit = 64,
        WorkedHours = 128,
        TimeRegistration = 256,
        EmployeeInformation = 512,
    }
}
