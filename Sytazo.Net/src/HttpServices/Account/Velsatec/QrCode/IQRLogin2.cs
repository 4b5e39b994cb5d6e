namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// 扫码登录 2.0
/// </summary>
public interface IQRLogin2
{
    /// <summary>
    /// 异步获取 扫码登录二维码
    /// </summary>
    /// <returns></returns>
    Task<QrCodeImageObject2> GetLoginQrAsync();

    /// <summary>
    /// 等待用户完成登录流程
    /// </summary>
    /// <param name="barCode"></param>
    /// <param name="qrStateChangedCallback"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<QrLoginResult2> WaitUntilUserLoggedInAsync(string barCode, Action<QrCodeState> qrStateChangedCallback, CancellationToken cancellationToken = default);
}
