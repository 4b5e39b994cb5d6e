/*
 * Server reply with a status code and message; Success holds only for exactly 200, so for example
 * 201 counts as a failure.
 */
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class ChannelResponse
    {
        [DataMember(Name = "statusCode")]
        public int StatusCode { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        public bool Success => StatusCode == 200;
    }
}
