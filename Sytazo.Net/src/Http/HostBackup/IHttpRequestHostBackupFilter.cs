/*
 * Creates a host-backup handler from a request host-backup context.
 */
namespace Sytazo.Net.Http.HostBackup;

public interface IHttpRequestHostBackupFilter
{
    IHttpRequestHostBackupHandler BuildHandler(HttpRequestHostBackupContext context);
}
