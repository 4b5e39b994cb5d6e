/*
 * Turns a response's Set-Cookie headers into cookies by loading each into a fresh CookieContainer
 * for the request URI and reading back those that apply to it.
 */
using System.Net;
using System.Net.Http;

namespace Sytazo.Net.HttpServices.Utils;

public static class HttpResponseMessageExtension
{
    /// <summary>
    /// 从请求务队中获取所有 Cookie
    /// </summary>
    /// <param name="httpResponseMessage"></param>
    /// <returns></returns>
    public static CookieCollection GetCookie(this HttpResponseMessage httpResponseMessage)
    {
        var absoluteUri = httpResponseMessage.RequestMessage.RequestUri!;
        var container = new CookieContainer();

        if (httpResponseMessage.Headers.TryGetValues("Set-Cookie", out var cookies))
        {
            foreach (var d in cookies)
            {
                // SetCookies throws CookieException for a header it cannot accept for this URI.
                container.SetCookies(absoluteUri, d);
            }
        }

        return container.GetCookies(absoluteUri);
    }
}
