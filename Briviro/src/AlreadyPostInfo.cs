/*
 * Data contracts for the record of channel posts already sent. AlreadyPostInfo wraps, under the
 * JSON name "Info", a list of items keyed by app version, action type and channel name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class AlreadyPostItem
    {
        [DataMember(Name = "appVersion")]
        public string AppVersion { get; set; }

        [DataMember(Name = "actionType")]
        public int ActionType { get; set; }

        [DataMember(Name = "channelName")]
        public string ChannelName { get; set; }
    }

    [DataContract]
    public class AlreadyPostInfo
    {
        [DataMember(Name = "Info")]
        public List<AlreadyPostItem> AlreadyPostItems { get; set; }
    }
}
