namespace Sytazo.Net.WebServices.Feedback;

/// <summary>
/// Mixes 200 with five-digit codes: 40101 means the client clock is more than 15 minutes off in
/// strict mode.
/// </summary>
internal enum FeedbackResponseCode
{
    /// <summary>
    /// 操作成功
    /// </summary>
    Ok = 200,

    /// <summary>
    /// 时间戳失效（严格模式且客户端请求头与服务端时差超过15分钟）
    /// </summary>
    TimestampFailed = 40101,

    /// <summary>
    /// 鉴权失败（请求头无authorization字段 或 authorization中appId/accessToken不正确）
    /// </summary>
    AuthFailed = 40102,

    /// <summary>
    /// 非法参数（参数校验失败）
    /// </summary>
    InvalidParams = 40000,

    /// <summary>
    /// 资源不存在（如一级分类不存在）
    /// </summary>
    ResourceNotFound = 40004,

    /// <summary>
    /// 服务器内部错误
    /// </summary>
    ServerError = 50000,
}
