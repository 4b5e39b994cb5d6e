using System.Text.Json.Serialization;

namespace Sytazo.Net.HttpServices.Account.UserCenter;

/// <summary>
/// Token 有效时的用户信息
/// </summary>
public class QrLoginUserInfo2
{
    /// <summary>
    /// 资源 ID
    /// </summary>
    [JsonPropertyName("resourceid")]
    public string ResourceId { get; init; }

    /// <summary>
    /// Token ID
    /// </summary>
    [JsonPropertyName("tokenId")]
    public string TokenId { get; init; }

    /// <summary>
    /// 域账号
    /// </summary>
    [JsonPropertyName("userName")]
    public string UserId { get; init; }

    /// <summary>
    /// 中文姓名
    /// </summary>
    [JsonPropertyName("cnName")]
    public string CnName { get; init; }

    /// <summary>
    /// 头像图片地址
    /// </summary>
    [JsonPropertyName("photoUrl")]
    public string PhotoUrl { get; init; }

    /// <summary>
    /// 手机号码
    /// </summary>
    [JsonPropertyName("phone")]
    public string Phone { get; init; }

    /// <summary>
    /// 电话国家区号
    /// </summary>
    [JsonPropertyName("phoneCountryCode")]
    public string PhoneCountryCode { get; init; }
}
