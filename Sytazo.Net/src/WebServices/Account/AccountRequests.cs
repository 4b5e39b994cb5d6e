namespace Sytazo.Net.WebServices.Account {
    using Sytazo.Net.Http;
    using System.Runtime.Serialization;

    /// <summary>
    /// 检查用户名是否存在
    /// </summary>
    [Request("velsatec-admin/api/v1/users/validator")]
    [DataContract]
    class CheckUserExistenceRequest : AccountHttpRequest {
        /// <summary>
        /// 用户名
        /// </summary>
        [DataMember(Name = "userName")]
        public string UserName { get; set; }
    }

    /// <summary>
    /// 检查账户是否存在
    /// </summary>
    [Request("velsatec-admin/api/v1/users/validator")]
    [DataContract]
    class CheckUserAccountHttpRequest : AccountHttpRequest {
        /// <summary>
        /// 用户Id
        /// </summary>
        [DataMember(Name = "userName")]
        public string UserId { get; set; }
    }
}
