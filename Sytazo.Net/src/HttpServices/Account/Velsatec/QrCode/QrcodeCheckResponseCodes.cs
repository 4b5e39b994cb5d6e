namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// Codes from the check step. They share numbers with QrCodeState, apart from Unknow, which is 0
/// here and -1 there.
/// </summary>
internal enum QrcodeCheckResponseCodes : int
{
    /// <summary>
    /// 未知错误码
    /// </summary>
    Unknow = 0,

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
    /// 用户已取消登录
    /// </summary>
    AccountCanceled=40322
}
