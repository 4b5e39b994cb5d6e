/*
 * Async request filter: Match tests a request, and HandleAsync processes it.
 */
namespace Sytazo.Net.Http;

public interface IHttpRequestAsyncFilter
{
    bool Match(HttpRequest request);

    Task HandleAsync(HttpRequest request);
}
