using System.Runtime.Serialization;

namespace Sytazo.Net.WebServices.Account
{
    /// <summary>
    /// 检查手机号存在性数据
    /// </summary>
    public class CheckPhoneExistenceData
    {
        /// <summary>
        /// 是否被使用
        /// </summary>
        [DataMember(Name = "isUsed")]
        public bool IsUsed { get; set; }
    }
}
