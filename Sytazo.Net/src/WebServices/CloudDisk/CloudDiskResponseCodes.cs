namespace Sytazo.Net.WebServices.CloudDisk;

/// <summary>
/// HTTP-like codes 200 to 500 sit next to service codes from 600; -2 and -1 are local values only.
/// </summary>
public enum CloudDiskResponseCodes
{
    /// <summary>
    /// 默认值
    /// </summary>
    Default = -2,

    /// <summary>
    /// 未知错误
    /// </summary>
    Unknow = -1,

    /// <summary>
    /// 成功
    /// </summary>
    Success = 200,

    /// <summary>
    /// 认证失败
    /// accessToken 无效
    /// </summary>
    AuthFail = 401,

    /// <summary>
    /// 资源不存在
    /// 操作的对象文件或目录不存在
    /// </summary>
    FileOrDirectoryNotFound = 404,

    /// <summary>
    /// 服务器内部错误
    /// </summary>
    ServerError = 500,

    /// <summary>
    /// 文件状态异常
    /// </summary>
    InvalidFileState = 600,

    /// <summary>
    /// 文件格式不合法
    /// </summary>
    InvalidFileFormat = 601,

    /// <summary>
    /// 参数错误
    /// </summary>
    ArgumentError = 602,

    /// <summary>
    /// 非法操作（如修改、删除系统目录）
    /// </summary>
    InvalidOperation = 603,
}
