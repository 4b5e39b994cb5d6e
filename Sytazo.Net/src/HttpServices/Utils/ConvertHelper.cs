/*
 * Converts between the library's own request and response types and System.Net.Http messages.
 * FillRequest copies the user agent, referer, cookies, a body for non-GET methods and then the
 * custom headers onto an outgoing message, putting content headers on the content object.
 * ToHttpResponse builds a response of the caller's type from a wrapper that holds a message, an
 * exception or both. It copies headers, cookies and body text, and records conversion failures in
 * Error instead of throwing.
 */
using System.Net;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices.Utils;

internal static class ConvertHelper
{
    /// <summary>
    /// Matched case-insensitively by IsWellKnownContentHeader; these names belong on
    /// HttpContent.Headers, since request headers refuse them.
    /// </summary>
    private static readonly string[] WellKnownContentHeaders =
    [
        "Content-Disposition",
        "Content-Encoding",
        "Content-Language",
        "Content-Length",
        "Content-Location",
        "Content-MD5",
        "Content-Range",
        "Content-Type",
        "Expires",
        "Last-Modified"
    ];

    public static void FillRequest(HttpRequestMessage httpRequestMessage, HttpRequest request)
    {
        var headers = request.HeaderCollection;

        // 设置User-Agent
        if (!string.IsNullOrEmpty(request.UserAgent))
        {
            // Clearing first makes ParseAdd replace any existing agent instead of appending
            // another product token.
            httpRequestMessage.Headers.UserAgent.Clear();
            httpRequestMessage.Headers.UserAgent.ParseAdd(request.UserAgent);
        }

        // 设置Referer
        if (!string.IsNullOrEmpty(request.Referer))
        {
            // new Uri needs an absolute URL; a relative or malformed referer throws
            // UriFormatException.
            httpRequestMessage.Headers.Referrer = new Uri(request.Referer);
        }

        // 设置Cookie
        httpRequestMessage.ReplaceCookie(request.CookieCollection);

        // 设置请求体
        if (httpRequestMessage.Method != HttpMethod.Get)
        {
            // Null or zero-length data leaves Content null here, though FillWebHeaderCollection
            // may still create an empty one.
            var requestData = request.GetRequestData();
            if (requestData is { Length: > 0 })
            {
                httpRequestMessage.Content = new ByteArrayContent(requestData);
                if (!string.IsNullOrEmpty(request.ContentType))
                {
                    httpRequestMessage.Content.Headers.ContentType =
                        System.Net.Http.Headers.MediaTypeHeaderValue.Parse(request.ContentType);
                }
            }
        }

        // 设置Headers
        FillWebHeaderCollection(httpRequestMessage, headers);
    }

    /// <summary>
    /// Runs last in FillRequest, so content headers attach to a body that was already set rather
    /// than to a placeholder.
    /// </summary>
    private static void FillWebHeaderCollection(HttpRequestMessage httpRequestMessage,
        WebHeaderCollection webHeaderCollection)
    {
        foreach (string key in webHeaderCollection)
        {
            if (key == null) continue;

            if (IsWellKnownContentHeader(key))
            {
                // A content header on a request with no body forces an empty ByteArrayContent,
                // because such headers can only live on HttpContent.
                httpRequestMessage.Content ??= new ByteArrayContent([]);
                // Values are stored without parsing; a false return is ignored, so a header the
                // collection refuses is silently dropped.
                httpRequestMessage.Content.Headers.TryAddWithoutValidation(key, webHeaderCollection[key]);
            }
            else
            {
                httpRequestMessage.Headers.TryAddWithoutValidation(key, webHeaderCollection[key]);
            }
        }
    }

    /// <summary>
    /// withContent false leaves Html unread, unless a WebException body fills it below.
    /// </summary>
    public static async Task<TResponse> ToHttpResponse<TResponse>(
        HttpResponseMessageWrapper httpResponseMessageWrapper, HttpRequest request, bool withContent = true)
        where TResponse : HttpResponse, new()
    {
        HttpResponse response;

        // 如果有异常发生
        if (httpResponseMessageWrapper.HttpResponseMessage == null)
        {
            // No message means the call failed before any response arrived, and StatusCode 0 marks
            // that case.
            response = new TResponse
            {
                Error = httpResponseMessageWrapper.Exception,
                Url = request.Url,
                Host = request.Host,
                Method = request.Method,
                StatusCode = 0
            };
        }
        else
        {
            response = new TResponse
            {
                Error = httpResponseMessageWrapper.Exception,
                Url = request.Url,
                Host = request.Host,
                Method = request.Method,
                StatusCode = httpResponseMessageWrapper.HttpResponseMessage.StatusCode
            };

            // 添加Header
            foreach (var header in httpResponseMessageWrapper.HttpResponseMessage.Headers)
            {
                foreach (var hv in header.Value)
                {
                    try
                    {
                        // Each value is added on its own, so one value that Add rejects is skipped
                        // while the rest still copy.
                        response.Headers.Add(header.Key, hv);
                    }
                    catch
                    {
                    }
                }
            }

            // 添加Cookie
            try
            {
                // A malformed cookie raises CookieException, which replaces any transport
                // exception already in Error.
                response.Cookies = httpResponseMessageWrapper.HttpResponseMessage.GetCookie();
            }
            catch (CookieException e)
            {
                response.Error = e;
            }

            // 存入Content
            if (withContent)
            {
                // Content可能会解析gzip得出错误，需要catch
                try
                {
                    var html = await httpResponseMessageWrapper.HttpResponseMessage.Content
                        .ReadAsStringAsync();
                    response.Html = html;
                }
                catch (Exception e)
                {
                    response.Error = e;
                }
            }
        }

        // 对网络异常再进行一次处理
        if (httpResponseMessageWrapper.Exception is WebException webException)
        {
            // A ProtocolError carrying an HttpWebResponse means the server answered with an error
            // status, such as 404, which replaces the status set above.
            if (webException.Status == WebExceptionStatus.ProtocolError &&
                webException.Response is HttpWebResponse httpWebResponse)
            {
                response.StatusCode = httpWebResponse.StatusCode;
            }

            // 如果是WebClient带Status的Exception
            if (webException.Response != null)
            {
                // The error body is decoded as UTF-8 whatever its declared charset, and it
                // overwrites any Html read earlier.
                using var stream = webException.Response.GetResponseStream();
                if (stream != null)
                {
                    using var reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                    response.Html = await reader.ReadToEndAsync();
                }
            }
        }

        // The cast holds because both branches construct a TResponse.
        return (TResponse)response;
    }

    private static bool IsWellKnownContentHeader(string header)
    {
        foreach (var wellKnownHeader in WellKnownContentHeaders)
        {
            if (string.Equals(header, wellKnownHeader, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
}
