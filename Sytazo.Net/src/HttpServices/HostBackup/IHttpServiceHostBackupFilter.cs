/*
 * Builds an HttpServices host-backup handler from a request host-backup context.
 */
namespace Sytazo.Net.HttpServices.HostBackup;

using Sytazo.Net.Http.HostBackup;

public interface IHttpServiceHostBackupFilter
{
    IHttpServiceHostBackupHandler BuildHandler(HttpRequestHostBackupContext context);
}
