/*
 * Exposes a read-only trace identifier string.
 */
namespace Sytazo.Net.Http;

public interface IHttpRequestTraceable
{
    string TraceId { get; }
}
