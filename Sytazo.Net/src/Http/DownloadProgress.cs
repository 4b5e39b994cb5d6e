namespace Sytazo.Net.Http;

/// <summary>下载进度：已收到的字节数与总字节数（未知时为 -1）。</summary>
public class DownloadProgress
{
    public DownloadProgress(long currentProgress, long totalProgress)
    {
        CurrentProgress = currentProgress;
        TotalProgress = totalProgress;
    }

    public long CurrentProgress { get; set; }

    public long TotalProgress { get; }
}
