namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// Client-facing state. Unknow and NetworkError are negative so they cannot collide with server
/// codes; NetworkError means the server was never reached.
/// </summary>
public enum QrCodeState
{
    /// <summary>
    /// 未知错误
    /// </summary>
    Unknow = -1,
    /// <summary>
    /// 操作成功
    /// </summary>
    Ok = 200,
    /// <summary>
    /// 用户已扫描
    /// </summary>
    Scanned = 201,
    /// <summary>
    /// 用户已登录
    /// </summary>
    LoggedIn = 202,
    /// <summary>
    /// 已失效
    /// </summary>
    Disabled = 300,

    /// <summary>
    /// 服务器错误
    /// </summary>
    ServiceError = 500,

    /// <summary>
    /// 用户已取消
    /// </summary>
    AccountCancel = 40322,

    /// <summary>
    /// 本地网络错误(无法与服务器取得联系)
    /// </summary>
    NetworkError = -999,
}
