/*
 * Asynchronously reports a request, its response and the elapsed time as a long.
 */
namespace Sytazo.Net.WebServices.Monitors;

using Sytazo.Net.Http;

public interface IApiMonitor
{
    Task Report(HttpRequest request, HttpResponse response, long elapsedTime);
}
