namespace Sytazo.Net.Http;

/// <summary>
/// 一个待下载的文件：保存路径、大小、MD5（十六进制，为空时不校验）和下载地址。
/// </summary>
public class DownloadFileEntry
{
    public string FilePath { get; set; }

    public long Size { get; set; }

    public string Hash { get; set; }

    public Uri DownloadUri { get; set; }
}

/// <summary>下载完成后计入总进度的文件条目。</summary>
public class FileEntry : DownloadFileEntry
{
}
