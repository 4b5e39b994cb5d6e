/*
 * Launch record pairing a session id with the local time of construction; the Order values 0 and 2
 * only fix that session_id is written before datetime.
 */
using System.Runtime.Serialization;
using System;

namespace Briviro
{
    [DataContract]
    public class Launch
    {
        [DataMember(Order = 0, Name = "session_id")]
        public string SessionId;

        [DataMember(Order = 2, Name = "datetime")]
        public string Time;

        public Launch(string sessionId)
        {
            SessionId = sessionId;
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
