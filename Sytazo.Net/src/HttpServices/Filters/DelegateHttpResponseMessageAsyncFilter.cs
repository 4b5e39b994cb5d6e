/*
 * Wraps an async delegate as a response filter, handing each HttpResponseMessageWrapper to it and
 * returning its ValueTask unchanged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Sytazo.Net.HttpServices.Filters;

public class DelegateHttpResponseMessageAsyncFilter : IHttpResponseMessageAsyncFilter
{
    private readonly Func<HttpResponseMessageWrapper, ValueTask> _handle;
    
    public DelegateHttpResponseMessageAsyncFilter(Func<HttpResponseMessageWrapper, ValueTask> handle)
    {
        _handle = handle;
    }

    public ValueTask Handle(HttpResponseMessageWrapper httpResponseMessage)
    {
        return _handle.Invoke(httpResponseMessage);
    }
}
