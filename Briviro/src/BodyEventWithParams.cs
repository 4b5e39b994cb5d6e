/*
 * Event whose "event_value" is a string-to-string map; the dictionary is stored by reference, so
 * later edits by the caller change what is serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class BodyEventWithParams:BodyEvent
    {
        [DataMember(Name = "event_value")]
        public IDictionary<string, string> EventParams;
        public BodyEventWithParams(string eventId,IDictionary<string,string> eventParams):base(eventId)
        {
            EventParams = eventParams;
        }
    }
}
