namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

static class QrLoginModelExtensions
{
    /// <summary>
    /// 将 <see cref="QrcodeCheckResponse"/> 的属性映射给 <see cref="QrLoginResult2.Origin"/>
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    public static QrLoginResult2.Origin ToOriginInfo(this QrcodeCheckResponse response)
    {
        // A null Message or Result becomes an empty string. Code is the raw enum value, including
        // numbers that match no member.
        return new QrLoginResult2.Origin
        {
            Code    = (int)response.ResponseCode,
            Message = response.Message ?? "",
            Result  = response.Result  ?? "",
        };
    }

    /// <summary>
    /// 将 <see cref="QrCodeConfirmStatusResponse"/> 的属性映射给 <see cref="QrLoginResult2.Origin"/>
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    public static QrLoginResult2.Origin ToOriginInfo(this QrCodeConfirmStatusResponse response)
    {
        // Same mapping as for the check response.
        return new QrLoginResult2.Origin
        {
            Code    = (int)response.ResponseCode,
            Message = response.Message ?? "",
            Result  = response.Result  ?? "",
        };
    }
}
