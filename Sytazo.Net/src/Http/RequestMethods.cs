/*
 * Request method choices; Default is the zero value, so an unset field holds it.
 */
namespace Sytazo.Net.Http;

using System.Net.Http;

public enum RequestMethods
{
    Default,
    Get,
    Post,
    Head,
    Delete,
    Put,
    Trace,
    Options,
    Patch,
}
