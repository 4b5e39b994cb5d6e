/*
 * Task that serializes one MonitorEntry to JSON bytes with JsonUtil and hands them to the base
 * class's PostMonitorData. The item list is kept by reference, so changes made before Do runs are
 * included.
 */
using System.Collections.Generic;
using Briviro.Utils;

namespace Briviro
{
    public class MonitorTaskItem : TaskItem
    {
        private readonly MonitorEntry _monitorEntry ;

        public MonitorTaskItem(string appKey, string platform, IList<MonitorItem> items)
        {
            _monitorEntry = new MonitorEntry
            {
                AppKey = appKey,
                Platform = platform,
                Items = items,
            };
        }
        protected override byte[] GetData()
        {
            return JsonUtil.ToJson(_monitorEntry);
        }

        public override void Do()
        {
            byte[] buffer = GetData();
            PostMonitorData(buffer);
        }
    }
}
