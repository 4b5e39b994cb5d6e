using System.Text.Json.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

/// <summary>
/// Response of scan/pcCheckQrcode. statusCode binds to an enum, so a number that matches no member
/// still deserializes and falls through to the caller's default arm.
/// </summary>
class QrcodeCheckResponse : HttpJsonResponse
{
    /// <summary>
    /// 状态代码
    /// </summary>
    [JsonPropertyName("statusCode")]
    public QrcodeCheckResponseCodes ResponseCode { get; init; }

    /// <summary>
    /// 接口调用结果信息
    /// </summary>
    [JsonPropertyName("message")]
    public string Message { get; init; }

    /// <summary>
    /// 接口调用结果集
    /// </summary>
    [JsonPropertyName("result")]
    public string Result { get; init; }

    /// <summary>
    /// Token 信息
    /// </summary>
    [JsonPropertyName("token")]
    public string Token { get; init; }

    /// <summary>
    /// 请求用户传入的参数
    /// </summary>
    [JsonPropertyName("userName")]
    public string UserName { get; init; }
}
