/*
 * Base event record holding a session id, an event id and a local timestamp taken when the object
 * is constructed.
 */
using System;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class BodyEvent
    {
        [DataMember(Name = "session_id")]
        public string SessionId;

        [DataMember(Name = "datetime")]
        public string Time;

        [DataMember(Name = "event_id")]
        public string EventId;

        public BodyEvent()
        {
            // The parameterless form leaves EventId null; the time is local with no zone offset,
            // and SessionId is left for the caller to set.
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public BodyEvent(string eventId)
        {
            EventId = eventId;
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
