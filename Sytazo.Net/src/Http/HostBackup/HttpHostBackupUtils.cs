namespace Sytazo.Net.Http.HostBackup;

internal static class HttpHostBackupUtils
{
    /// <summary>
    /// Sends the request through the filter's handler: to a backup host first when the handler
    /// picks one, then to the next backup after each failed response, until one succeeds or the
    /// handler has none left. Without a filter the request goes to the original host once.
    /// </summary>
    public static async Task<HttpWebResponseWrapper> ActionByHostBackup(IHttpRequestHostBackupFilter? filter,
        RequestByHostBackup request, string url, string requestMethod)
    {
        var context = new HttpRequestHostBackupContext(url, requestMethod);
        var handler = filter?.BuildHandler(context);
        if (handler is null)
        {
            return await request(url, context.OriginHost, string.Empty).ConfigureAwait(false);
        }

        var response = await handler.TryGetBackupContext(context).ConfigureAwait(false)
            ? await Send().ConfigureAwait(false)
            : await request(url, context.OriginHost, string.Empty).ConfigureAwait(false);
        while (response.Exception is not null
               && await handler.TryGetNextBackupContext(response, context).ConfigureAwait(false))
        {
            response = await Send().ConfigureAwait(false);
        }
        return response;

        // The URL names the backup host while originHost keeps the original Host header.
        Task<HttpWebResponseWrapper> Send() => request(context.BackupUrl, context.BackupHost!, context.OriginHost);
    }
}
