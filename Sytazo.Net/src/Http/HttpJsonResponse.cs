namespace Sytazo.Net.Http;

/// <summary>
/// JSON 响应：收到 2xx 且正文解析成功时 Success 为 true。
/// </summary>
public class HttpJsonResponse : HttpResponse
{
    public bool Success => Error is null && (int)StatusCode is >= 200 and < 300;
}
