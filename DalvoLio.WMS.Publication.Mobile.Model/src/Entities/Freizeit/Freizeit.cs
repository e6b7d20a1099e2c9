using System;
using System.Globalization;

namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit
{
    /// <summary>
    /// A free-time slot on one date; Start and End are times of day held apart from Date.
    /// </summary>
    public class Freizeit
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
        public bool CanBeMaintained { get; set; }

        /// <summary>
        /// Returns the start-end time of this freizeit object.
        /// </summary>
        public string GetTimeSpanDisplayText()
        {
            // The format resource receives Start and End as its two arguments; invariant culture
            // keeps the time text the same on every device.
            return string.Format(CultureInfo.InvariantCulture, AppResource.StartEndTimeFormat, Start, End);
        }

        /// <summary>
        /// Creates a new Freizeit object and copies all values to it.
        /// </summary>
        public Freizeit Copy()
        {
            return new Freizeit()
            {
                Start = this.Start,
                End = this.End,
                Date = this.Date,
                Id = this.Id,
                CanBeMaintained = this.CanBeMaintained
            };
        }

        /// <summary>
        /// Returns the freizeit date to display in the UI.
        /// </summary>
        public string GetDateDisplayText()
        {
            // The resource day pattern is spliced into a composite format and the year is
            // appended, so the resource must hold a valid date pattern without braces.
            return string.Format(CultureInfo.CurrentCulture, "{0:" + AppResource.DefaultDayFormatText + " yyyy}",
                Date);
        }

        public override string ToString()
        {
            // Date uses the current culture here, unlike the time part.
            return $"{Id} {Date.ToString()} {GetTimeSpanDisplayText()} ";
        }
    }
}
