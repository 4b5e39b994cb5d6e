/*
 * Synchronous hook that receives an HttpRequestMessage to act on.
 */
namespace Sytazo.Net.HttpServices.Filters;

using System.Net.Http;

public interface IHttpRequestMessageFilter
{
    void Handle(HttpRequestMessage httpRequestMessage);
}
