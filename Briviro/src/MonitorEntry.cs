/*
 * Upload wrapper for monitor samples: app key, platform name and the list of MonitorItem records
 * under "monitor_list".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    class MonitorEntry
    {
        [DataMember(Name="appkey")]
        public string AppKey { get; set; }

        [DataMember(Name = "platform")]
        public string Platform { get; set; }

        [DataMember(Name="monitor_list")]
        public IList<MonitorItem> Items { get; set; }
    }
}
