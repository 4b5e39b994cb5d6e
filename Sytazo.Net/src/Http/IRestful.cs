/*
 * Integer code and message string, both readable and writable, for REST-style results.
 */
namespace Sytazo.Net.Http;

public interface IRestful
{
    int Code { get; set; }

    string Message { get; set; }
}
