/*
 * Async hook that receives an HttpRequestMessage and completes as a ValueTask.
 */
namespace Sytazo.Net.HttpServices.Filters;

using System.Net.Http;

public interface IHttpRequestMessageAsyncFilter
{
    ValueTask Handle(HttpRequestMessage httpRequestMessage);
}
