/*
 * POST request to auth/checkToken that sends the token in the JSON body and the QR key as a
 * cookie; QrLogin2 sends it once a login is confirmed, to fetch the user details.
 */
using System.Net;
using System.Net.Http;
using System.Text.Json.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Account.UserCenter;

public class CheckTokenRequest2 : HttpJsonRequest<CheckTokenResponse2>
{
    private string _qrKey;

    /// <summary>
    /// 请求体中的 Token
    /// </summary>
    [JsonPropertyName("token")]
    public string Token { get; set; }
    
    /// <summary>
    /// 二维码的 qrkey
    /// </summary>
    [JsonIgnore]
    public string QrKey
    {
        get => _qrKey;
        set
        {
            _qrKey = value;
            // Setting the key also attaches it as the qrkey cookie, so it reaches the server
            // without appearing in the body.
            CookieCollection.Add(new Cookie("qrkey", value));
        }
    }

    public CheckTokenRequest2(string token) : base("auth/checkToken")
    {
        Token = token;
    }
    
    public override HttpMethod Method => HttpMethod.Post;
}
