/*
 * Phases an HTTP DNS error can be tagged with: TCP, TLS or response.
 */
namespace Sytazo.Net.HttpDns;

public enum HttpDnsErrorPhase
{
    Tcp, Tls, Response
}
