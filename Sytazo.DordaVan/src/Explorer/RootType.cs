namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// The kind of root location, such as a disk, a known folder or a USB drive.
/// </summary>
public enum RootType
{
    /// <summary>
    /// 磁盘。
    /// </summary>
    Disk,

    /// <summary>
    /// 文档文件夹。
    /// </summary>
    Document,

    /// <summary>
    /// 图片文件夹。
    /// </summary>
    Pictures,

    /// <summary>
    /// 桌面文件夹。
    /// </summary>
    Desk,

    /// <summary>
    /// 最近文档文件夹。
    /// </summary>
    Recent,

    /// <summary>
    /// USB 驱动器。
    /// </summary>
    Usb,

    /// <summary>
    /// 网络磁盘。
    /// </summary>
    NetworkDisk,

    /// <summary>
    /// 其他位置。
    /// </summary>
    Others,

    /// <summary>
    /// 视频。
    /// </summary>
    Video,

    /// <summary>
    /// 音乐。
    /// </summary>
    Music,

    /// <summary>
    /// 下载。
    /// </summary>
    Download
}
