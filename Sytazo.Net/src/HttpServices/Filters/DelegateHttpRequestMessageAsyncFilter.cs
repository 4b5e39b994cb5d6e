/*
 * Wraps an async delegate as a request filter; Handle passes the outgoing HttpRequestMessage
 * straight to it and returns its ValueTask unchanged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Sytazo.Net.HttpServices.Filters;

public class DelegateHttpRequestMessageAsyncFilter : IHttpRequestMessageAsyncFilter
{
    private readonly Func<HttpRequestMessage, ValueTask> _handler;
    
    public DelegateHttpRequestMessageAsyncFilter(Func<HttpRequestMessage, ValueTask> handler)
    {
        _handler = handler;
    }
    
    public ValueTask Handle(HttpRequestMessage httpRequestMessage)
    {
        return _handler.Invoke(httpRequestMessage);
    }
}
