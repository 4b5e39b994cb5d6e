namespace Sytazo.Net.Http;

/// <summary>
/// Upload service codes; 579, 599 and 614 are outside standard HTTP, so do not test them with HTTP
/// status helpers.
/// </summary>
public enum QiniuResponseCode
{
    /// <summary>
    /// 操作成功
    /// </summary>
    Ok = 200,

    /// <summary>
    /// 请求参数错误
    /// </summary>
    RequestFormatError = 400,

    /// <summary>
    /// 认证授权失败
    /// </summary>
    IllegalToken = 401,

    /// <summary>
    /// 文件大小超限
    /// </summary>
    ExceedFileSize = 413,

    /// <summary>
    /// 上传回调失败
    /// </summary>
    CallbackFailed = 579,

    /// <summary>
    /// 未知错误
    /// </summary>
    UnknownError = 599,

    /// <summary>
    /// 资源冲突
    /// </summary>
    FileAlreadyExists = 614,
}
