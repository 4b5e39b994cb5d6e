/*
 * Adapts a synchronous Action into a request filter; QrLogin2 uses it to append its app and brand
 * cookies.
 */
using System;
using System.Net.Http;

namespace Sytazo.Net.HttpServices.Filters;

public class DelegateHttpRequestMessageFilter : IHttpRequestMessageFilter
{
    private readonly Action<HttpRequestMessage> _action;

    public DelegateHttpRequestMessageFilter(Action<HttpRequestMessage> action)
    {
        _action = action;
    }
    
    public void Handle(HttpRequestMessage httpRequestMessage)
    {
        _action.Invoke(httpRequestMessage);
    }
}
