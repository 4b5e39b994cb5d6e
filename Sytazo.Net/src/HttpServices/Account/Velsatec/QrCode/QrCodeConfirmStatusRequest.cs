/*
 * GET request to scan/confirmStatus that names the QR code only through the qrkey cookie; QrLogin2
 * sends it after a scan to learn whether the login was confirmed.
 */
using System.Net;
using System.Net.Http;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// 传入二维码的 qrkey
/// </summary>
/// <param name="barCode">二维码的 qrkey</param>
class QrCodeConfirmStatusRequest: HttpJsonRequest<QrCodeConfirmStatusResponse>
{
    public QrCodeConfirmStatusRequest(string barCode) : base("scan/confirmStatus?type=long")
    {
        CookieCollection.Add(new Cookie("qrkey", barCode));
    }
    
    
    #region IHttpRequest 接口成员
    
    public override HttpMethod Method => HttpMethod.Get;
    
    #endregion
}
