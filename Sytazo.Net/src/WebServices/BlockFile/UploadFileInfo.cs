namespace Sytazo.Net.WebServices.BlockFile;

/// <summary>
/// 分块上传任务：本地文件、保存的文件名（Key）、上传凭证和块大小。
/// </summary>
public class UploadFileInfo
{
    /// <summary>任务标识，通常为文件的 MD5。</summary>
    public string TaskId { get; set; }

    public string FilePath { get; set; }

    public string Key { get; set; }

    public string UploadToken { get; set; }

    public int BlockSize { get; set; } = 4 * 1024 * 1024;
}

/// <summary>上传进度：已上传的字节数与文件的总字节数。</summary>
public class UploadProgress(long uploaded, long total)
{
    public long Uploaded { get; } = uploaded;

    public long Total { get; } = total;
}

/// <summary>分块上传被取消时，带出文件的 MD5。</summary>
public class BlockFileCancelEventArgs(string fileHash) : EventArgs
{
    public string FileHash { get; } = fileHash;
}
