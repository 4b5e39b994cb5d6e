namespace Sytazo.Net.Http.HostBackup;

/// <summary>
/// One request's host backup state: the original address and the backup host that a handler picks.
/// </summary>
public class HttpRequestHostBackupContext
{
    public HttpRequestHostBackupContext(string url, string requestMethod)
    {
        Url = url;
        RequestMethod = requestMethod;
        OriginHost = new Uri(url).Authority;
    }

    /// <summary>原始请求地址。</summary>
    public string Url { get; }

    public string RequestMethod { get; }

    /// <summary>原始地址的主机（含非默认端口）。</summary>
    public string OriginHost { get; }

    /// <summary>处理器选中的备用主机（host 或 host:port）；为空表示请求原始主机。</summary>
    public string? BackupHost { get; set; }

    /// <summary>把原始地址的主机换成备用主机后的地址。</summary>
    public string BackupUrl
    {
        get
        {
            if (string.IsNullOrWhiteSpace(BackupHost))
            {
                return Url;
            }
            var backup = new Uri(new Uri(Url).Scheme + "://" + BackupHost);
            return new UriBuilder(Url) { Host = backup.Host, Port = backup.Port }.Uri.AbsoluteUri;
        }
    }
}
