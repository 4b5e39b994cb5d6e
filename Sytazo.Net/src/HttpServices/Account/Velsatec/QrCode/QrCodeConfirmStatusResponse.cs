/*
 * JSON reply to the confirm-status call. QrLogin2 switches on its status code: Ok leads to a user
 * lookup with Token, Scanned keeps polling, and Expired ends the wait as Disabled. Code, message
 * and result are copied into the raw origin info.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

[DataContract]
class QrCodeConfirmStatusResponse: HttpJsonResponse
{
    /// <summary>
    /// 状态代码
    /// </summary>
    [JsonPropertyName("statusCode")]
    public QrCodeConfirmStatusResponseCodes ResponseCode { get; init; }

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
