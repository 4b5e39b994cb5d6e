/*
 * Task that posts one signed ChannelEntry as a form-style body. When IsPostOnlyOnce is set, it
 * consults PostOnlyOnceHelper before posting and records the entry after a successful post.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Briviro
{
    class ChannelTaskItem:TaskItem
    {
        public bool IsPostOnlyOnce { get; set; }
        private readonly ChannelEntry _channelEntry;

        public ChannelTaskItem(string systemCode, string appVersion, int actionType, string channelName, string deviceId = null, string userId = null)
        {
            _channelEntry = new ChannelEntry(systemCode, appVersion, actionType, channelName, deviceId, userId);
        }
        /// <summary>
        /// Joins every DataMember property, Sign included, in reflection order as key=value pairs
        /// separated by '&amp;', e.g. systemCode=A&amp;appVersion=1.0&amp;...&amp;sign=...; values
        /// are not encoded here, and a null value prints as empty.
        /// </summary>
        protected override byte[] GetData()
        {
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo info in _channelEntry.GetType().GetProperties())
            {
                DataMemberAttribute dataMember = AttributeUtility<DataMemberAttribute>.GetFirstCustomAttribute(info);
                if (dataMember != null)
                {
                    string key = dataMember.Name;
                    object value = info.GetValue(_channelEntry, null);
                    sb.AppendFormat(sb.Length == 0 ? "{0}={1}" : "&{0}={1}", key, value);
                }
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        public override void Do()
        {
            // Skipping here and recording only after success means a failed post is tried again on
            // the next Do.
            if (IsPostOnlyOnce && PostOnlyOnceHelper.CheckIsAlreadyPosted(_channelEntry))
                return ;
         byte[] buffer = GetData();
         bool success = PostChannelData(buffer);
            if (IsPostOnlyOnce && success)
                PostOnlyOnceHelper.Record(_channelEntry);
        }

       
    }
}
