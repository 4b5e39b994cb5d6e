/*
 * JSON reply to the token check, holding user details, a status code and a message; QrLogin2
 * checks only Success and then reads UserInfo.
 */
using System.Text.Json.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Account.UserCenter;

public class CheckTokenResponse2 : HttpJsonResponse
{
    /// <summary>
    /// 有效时的用户信息
    /// </summary>
    [JsonPropertyName("UserInfo")]
    public QrLoginUserInfo2 UserInfo { get; init; }
    
    /// <summary>
    /// 状态代码
    /// </summary>
    [JsonPropertyName("statusCode")]
    [JsonInclude]
    internal int ResponseCode { get; init; }
    
    /// <summary>
    /// 消息
    /// </summary>
    [JsonPropertyName("message")]
    public string Message { get; init; }
}
