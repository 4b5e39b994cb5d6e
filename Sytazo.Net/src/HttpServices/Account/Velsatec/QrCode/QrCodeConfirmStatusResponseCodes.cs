namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// Server codes for the confirm step. 300 here means scanned, whereas in QrCodeState 300 means
/// Disabled, so map values by name, never by number.
/// </summary>
internal enum QrCodeConfirmStatusResponseCodes : int
{
    /// <summary>
    /// 未知错误码
    /// </summary>
    Unknow = 0,
    /// <summary>
    /// 操作成功
    /// </summary>
    Ok =200,
    /// <summary>
    /// 用户已扫描
    /// </summary>
    Scanned =300,
    /// <summary>
    /// 二维码已失效
    /// </summary>
    Expired =501,
    /// <summary>
    /// 用户取消登录
    /// </summary>
    AccountCanceled=40322
}
