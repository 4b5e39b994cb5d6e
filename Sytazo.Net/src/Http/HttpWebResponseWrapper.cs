using System.Net;

namespace Sytazo.Net.Http;

/// <summary>
/// HttpWebRequest 的结果：成功时带正文，失败时带异常（响应可能为 null）。
/// </summary>
public class HttpWebResponseWrapper
{
    public HttpWebResponseWrapper(HttpWebResponse? httpWebResponse, Exception exception)
    {
        HttpWebResponse = httpWebResponse;
        Exception = exception;
    }

    public HttpWebResponseWrapper(HttpWebResponse? httpWebResponse, string html)
    {
        HttpWebResponse = httpWebResponse;
        Html = html;
    }

    public HttpWebResponse? HttpWebResponse { get; }

    public Exception? Exception { get; }

    public string? Html { get; }
}
