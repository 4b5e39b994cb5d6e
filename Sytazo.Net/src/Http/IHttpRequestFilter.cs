/*
 * Synchronous request filter: Match tests a request, and Handle processes it.
 */
namespace Sytazo.Net.Http;

public interface IHttpRequestFilter
{
    bool Match(HttpRequest request);

    void Handle(HttpRequest request);
}
