using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    /// <summary>
    /// Key, Password, TokenId and LastTime carry no DataMember, so they stay out of serialization
    /// and exist only in the local store.
    /// </summary>
    [DataContract]
    public class UserInfo
    {
        // 内部保存key
        // 注享用户为 sessiontoken 
        // 新易用户为 EasiUser
        // 注册用户为 VelsatecUser
        // 临时用户为 TempUser
        public string Key { get; set; }

        /// <summary>
        ///     注享ID，即userName
        /// </summary>
        [DataMember(Name = "userName")]
        public string Id { get; set; }

        /// <summary>
        ///     注享名称，即cnname
        /// </summary>
        [DataMember(Name = "cnname")]
        public string Name { get; set; }

        /// <summary>
        ///     头像
        /// </summary>
        [DataMember(Name = "photoURL")]
        public string Photo { get; set; }

        /// <summary>
        /// 用户密码
        /// </summary>
        /// <remarks>加密后保存到本地，一般情况下只在登录时使用一次</remarks>
        public string Password { get; set; }

        /// <summary>
        /// 获取token时generate的token id
        /// </summary>
        /// <remarks>参数 tokenId </remarks>
        public string TokenId { get; set; }

        /// <summary>
        /// 最后使用该账户登录的时间
        /// </summary>
        public long LastTime { get; set; }
    }
}
