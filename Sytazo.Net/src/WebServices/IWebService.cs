/*
 * Lets callers register request and response filters on a web service.
 */
namespace Sytazo.Net.WebServices;

using Sytazo.Net.Http;

public interface IWebService
{
    void AddRequestFilter(IHttpRequestFilter httpRequestFilter);

    void AddResponseFilter(IHttpResponseFilter httpResponseFilter);
}
