using System.Net;
using System.Reflection;
using System.Text.Json.Serialization;

namespace Sytazo.Net.Http;

/// <summary>
/// 请求的基础定义：Api 取自构造参数或类上的 <see cref="RequestAttribute"/>，服务把 Host 与 Api 拼成 Url。
/// </summary>
public class HttpRequest
{
    public HttpRequest() : this(null)
    {
    }

    public HttpRequest(string? api)
    {
        Api = api ?? GetType().GetCustomAttribute<RequestAttribute>()?.Api ?? string.Empty;
    }

    /// <summary>相对于 Host 的接口地址。</summary>
    [JsonIgnore]
    public string Api { get; }

    [JsonIgnore]
    public string Host { get; set; }

    [JsonIgnore]
    public string Url { get; set; }

    [JsonIgnore]
    public virtual HttpMethod Method => HttpMethod.Get;

    [JsonIgnore]
    public string UserAgent { get; set; }

    [JsonIgnore]
    public string Referer { get; set; }

    [JsonIgnore]
    public virtual string ContentType => null;

    [JsonIgnore]
    public CookieCollection CookieCollection { get; } = new();

    [JsonIgnore]
    public WebHeaderCollection HeaderCollection { get; } = new();

    /// <summary>请求体；为 null 时不发送请求体。</summary>
    public virtual byte[] GetRequestData() => null;
}
