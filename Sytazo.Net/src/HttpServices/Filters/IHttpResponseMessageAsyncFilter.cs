/*
 * Async hook that receives a wrapped response message and completes as a ValueTask.
 */
namespace Sytazo.Net.HttpServices.Filters;

public interface IHttpResponseMessageAsyncFilter
{
    ValueTask Handle(HttpResponseMessageWrapper httpResponseMessage);
}
