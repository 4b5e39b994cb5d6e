/*
 * ValueTask variant of the host-backup handler that works over HttpResponseMessageWrapper; each
 * method reports success as a bool.
 */
namespace Sytazo.Net.HttpServices.HostBackup;

using Sytazo.Net.Http.HostBackup;

public interface IHttpServiceHostBackupHandler
{
    ValueTask<bool> TryGetNextBackupContext(HttpResponseMessageWrapper response, HttpRequestHostBackupContext context);

    ValueTask<bool> TryGetBackupContext(HttpRequestHostBackupContext context);
}
