/*
 * Hands out an HttpClient and is itself IDisposable.
 */
namespace Sytazo.Net.HttpServices;

using System;
using System.Net.Http;

public interface IHttpClientProvider : IDisposable
{
    HttpClient GetHttpClient();
}
