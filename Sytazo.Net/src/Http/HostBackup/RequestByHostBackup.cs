/*
 * Async request callback that takes a URL, a new host and the origin host, and yields a wrapped
 * response.
 */
namespace Sytazo.Net.Http.HostBackup;

internal delegate Task<HttpWebResponseWrapper> RequestByHostBackup(string url, string newHost, string originHost);
