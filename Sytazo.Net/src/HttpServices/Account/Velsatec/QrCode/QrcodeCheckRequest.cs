/*
 * GET request to scan/pcCheckQrcode carrying the QR key as the qrkey cookie; QrLogin2 polls it
 * until the code is scanned, confirmed or no longer usable.
 */
using System.Net;
using System.Net.Http;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// 传入二维码的 qrkey
/// </summary>
/// <param name="barCode">二维码的 qrkey</param>
class QrcodeCheckRequest : HttpJsonRequest<QrcodeCheckResponse>
{
    public QrcodeCheckRequest(string barCode) : base("scan/pcCheckQrcode?type=long")
    {
        CookieCollection.Add(new Cookie("qrkey", barCode));
    }
    
    
    #region IHttpRequest 接口成员
    
    public override HttpMethod Method => HttpMethod.Get;
    
    #endregion
}
