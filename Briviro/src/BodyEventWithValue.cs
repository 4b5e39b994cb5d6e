/*
 * Event carrying a single string under "event_value", the same JSON name that BodyEventWithParams
 * uses for its map.
 */
using System.Runtime.Serialization;
namespace Briviro
{
    [DataContract]
    public class BodyEventWithValue : BodyEvent
    {
        [DataMember(Name = "event_value")]
        public string EventValue;

        public BodyEventWithValue(string eventId, string eventValue) : base(eventId)
        {
            EventValue = eventValue;
        }
    }
}
