namespace Sytazo.WebService.Feedback
{
    /// <summary>
    /// These are five-digit codes, apart from Ok, which is the plain 200.
    /// </summary>
    internal enum FeedbackResponseCode
    {
        Ok = 200,

        /// <summary>
        /// 数字签名时间戳过期
        /// </summary>
        TimestampFailed = 40101,

        /// <summary>
        /// 签名异常
        /// </summary>
        AuthFailed = 40102,

        /// <summary>
        /// 参数异常
        /// </summary>
        InvalidParams = 40000,

        /// <summary>
        /// 请求资源不存在
        /// </summary>
        ResourceNotFound = 40004,

        /// <summary>
        /// 服务器错误
        /// </summary>
        ServerError = 50000
    }
}
