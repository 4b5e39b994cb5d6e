/*
 * Asynchronously answers, as a bool, whether a backup context exists, either outright or as the
 * next one after a wrapped response.
 */
namespace Sytazo.Net.Http.HostBackup;

public interface IHttpRequestHostBackupHandler
{
    Task<bool> TryGetNextBackupContext(HttpWebResponseWrapper response, HttpRequestHostBackupContext context);

    Task<bool> TryGetBackupContext(HttpRequestHostBackupContext context);
}
