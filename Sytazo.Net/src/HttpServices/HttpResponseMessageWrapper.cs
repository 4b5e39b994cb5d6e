namespace Sytazo.Net.HttpServices;

/// <summary>
/// The platform response, or the exception that stopped the request (then the response is null).
/// </summary>
public class HttpResponseMessageWrapper
{
    public HttpResponseMessageWrapper(HttpResponseMessage? httpResponseMessage, Exception? exception)
    {
        HttpResponseMessage = httpResponseMessage;
        Exception = exception;
    }

    public HttpResponseMessage? HttpResponseMessage { get; }

    public Exception? Exception { get; }
}
