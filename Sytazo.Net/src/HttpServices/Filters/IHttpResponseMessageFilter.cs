/*
 * Synchronous hook that receives a wrapped HTTP response message to act on.
 */
namespace Sytazo.Net.HttpServices.Filters;

public interface IHttpResponseMessageFilter
{
    void Handle(HttpResponseMessageWrapper httpResponseMessage);
}
