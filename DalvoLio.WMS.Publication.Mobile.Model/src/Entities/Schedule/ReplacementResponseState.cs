/*
 * Answers to a replacement request; NotResponded is 0, the default value.
 */
namespace DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule
{
    public enum ReplacementResponseState
    {
        NotResponded,
        Accepted,
        Refused
    }
}
