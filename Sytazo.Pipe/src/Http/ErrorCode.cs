namespace Sytazo.Pipe.Http
{
    /// <summary>
    /// Http通信请求错误类型
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// 未知错误
        /// </summary>
        Unknow,

        /// <summary>
        /// 由系统返回的错误
        /// </summary>
        WebError,

        /// <summary>
        /// 请求超时
        /// </summary>
        TimeOut,

        /// <summary>
        /// 当前Url非标准Uri
        /// </summary>
        InvalidUri
    }
}
