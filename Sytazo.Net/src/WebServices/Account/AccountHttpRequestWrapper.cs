namespace Sytazo.Net.WebServices.Account {
    using Sytazo.Net.Http;
    using System.Runtime.Serialization;

    /// <summary>
    /// 账户系统中使用的请求定义
    /// </summary>
    class AccountHttpRequestWrapper : FormsRequest {
        /// <summary>
        /// 加密后的请求数据
        /// </summary>
        [DataMember(Name = "data")]
        public string Data { get; internal set; }

        /// <summary>
        /// 加密后的签名
        /// </summary>
        [DataMember(Name = "sign")]
        public string Sign { get; internal set; }
    }
}
