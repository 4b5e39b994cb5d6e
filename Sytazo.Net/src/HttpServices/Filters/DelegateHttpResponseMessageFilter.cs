/*
 * Adapts a synchronous Action into a response filter; Handle forwards the wrapped response to it
 * and does nothing else.
 */
using System;
using System.Net.Http;

namespace Sytazo.Net.HttpServices.Filters;

public class DelegateHttpResponseMessageFilter : IHttpResponseMessageFilter
{
    private readonly Action<HttpResponseMessageWrapper> _action;

    public DelegateHttpResponseMessageFilter(Action<HttpResponseMessageWrapper> action)
    {
        _action = action;
    }

    public void Handle(HttpResponseMessageWrapper httpResponseMessage)
    {
        _action.Invoke(httpResponseMessage);
    }
}
