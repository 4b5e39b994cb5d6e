using System.Net;

namespace Sytazo.Net.HttpServices.Utils;

public static class HttpRequestMessageExtension
{
    private const string CookieHeader = "Cookie";

    /// <summary>
    /// 在请求已有的 Cookie 头之后追加 Cookie。
    /// </summary>
    public static void AppendCookies(this HttpRequestMessage httpRequestMessage, IEnumerable<Cookie> cookies)
    {
        var values = httpRequestMessage.Headers.TryGetValues(CookieHeader, out var existing)
            ? existing.ToList()
            : new List<string>();
        values.AddRange(cookies.Select(cookie => $"{cookie.Name}={cookie.Value}"));
        httpRequestMessage.Headers.Remove(CookieHeader);
        if (values.Count > 0)
        {
            httpRequestMessage.Headers.TryAddWithoutValidation(CookieHeader, string.Join("; ", values));
        }
    }

    /// <summary>
    /// 用给定的 Cookie 替换请求的 Cookie 头。
    /// </summary>
    public static void ReplaceCookie(this HttpRequestMessage httpRequestMessage, CookieCollection cookies)
    {
        httpRequestMessage.Headers.Remove(CookieHeader);
        httpRequestMessage.AppendCookies(cookies);
    }
}
