/*
 * HttpClient subclass whose requests default to HTTP/2 unless a request sets its own version.
 */
using System.Net;

namespace Sytazo.Net.HttpServices;

internal class HttpServiceHttpClient : HttpClient
{
    public HttpServiceHttpClient(HttpMessageHandler handler, bool disposeHandler)
        : base(handler, disposeHandler)
    {
        DefaultRequestVersion = HttpVersion.Version20;
    }
}
