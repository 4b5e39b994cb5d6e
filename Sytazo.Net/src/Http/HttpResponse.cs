using System.Net;
using System.Text.Json.Serialization;

namespace Sytazo.Net.Http;

/// <summary>
/// 请求的结果：传输失败时 Error 非空且 StatusCode 为 0，否则带回状态、头、Cookie 与正文。
/// </summary>
public class HttpResponse
{
    [JsonIgnore]
    public Exception Error { get; set; }

    [JsonIgnore]
    public string Url { get; set; }

    [JsonIgnore]
    public string Host { get; set; }

    [JsonIgnore]
    public HttpMethod Method { get; set; }

    [JsonIgnore]
    public HttpStatusCode StatusCode { get; set; }

    [JsonIgnore]
    public WebHeaderCollection Headers { get; } = new();

    [JsonIgnore]
    public CookieCollection Cookies { get; set; } = new();

    [JsonIgnore]
    public string Html { get; set; }

    internal void CopyFrom(HttpResponse response)
    {
        Error = response.Error;
        Url = response.Url;
        Host = response.Host;
        Method = response.Method;
        StatusCode = response.StatusCode;
        Headers.Add(response.Headers);
        Cookies = response.Cookies;
        Html = response.Html;
    }
}
