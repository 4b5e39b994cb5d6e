/*
 * Channel report record whose constructor fills six fields and then signs them. It hands the first
 * six properties that reflection returns to SignUtility.GetSign, which reads their DataMember
 * names and values, URL-encodes the string properties in place and returns an HMAC that is stored
 * in Sign. The object is therefore already signed, with encoded strings, once it is constructed.
 */
using System.Reflection;
using System.Runtime.Serialization;
namespace Briviro
{
    [DataContract]
    public class ChannelEntry
    {
        /// <summary>
        /// 主体代码
        /// </summary>
        [DataMember(Name = "systemCode")]
        public string SystemCode { get; set; }

        /// <summary>
        /// 客户端软件名称
        /// </summary>
        [DataMember(Name = "appVersion")]
        public string AppVersion { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        [DataMember(Name = "actionType")]
        public int ActionType { get; set; }

        /// <summary>
        /// 渠道代码
        /// </summary>
        [DataMember(Name = "channelName")]
        public string ChannelName { get; set; }

        /// <summary>
        /// 客户端id
        /// </summary>
        [DataMember(Name = "deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// 游戏账号id
        /// </summary>
        [DataMember(Name = "userId")]
        public string UserId { get; set; }

        [DataMember(Name = "sign")]
        public string Sign { get; set; }

        
        public ChannelEntry(string systemCode, string appVersion,int actionType, string channelName,string deviceId = null,string userId=null)
        {
            SystemCode = systemCode;
            AppVersion = appVersion;
            ActionType = actionType;
            ChannelName = channelName;
            DeviceId = deviceId;
            UserId = userId;
            var infos = GetType().GetProperties();
            var signInfos = new PropertyInfo[6];
            for (int i = 0; i < signInfos.Length; i++)
                signInfos[i] = infos[i];
       // After this call the string properties hold URL-encoded text, while the signature covers
       // their original values; Sign itself is set last.
       Sign = SignUtility.GetSign(this, signInfos);
        }
    }
}
