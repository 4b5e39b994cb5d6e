namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 文件类型。
/// </summary>
public enum FileType
{
    /// <summary>
    /// 文件夹。
    /// </summary>
    Folder,

    /// <summary>
    /// 快捷方式。
    /// </summary>
    Shortcut,

    /// <summary>
    /// 文件。
    /// </summary>
    File,

    /// <summary>
    /// 音频文件。
    /// </summary>
    Audio,

    /// <summary>
    /// 视频文件。
    /// </summary>
    Video,

    /// <summary>
    /// 图像文件。
    /// </summary>
    Image,

    /// <summary>
    /// 文件文档（.enb）。
    /// </summary>
    Enb,

    /// <summary>
    /// Microsoft PowerPoint 文档。
    /// </summary>
    Ppt,

    /// <summary>
    /// Microsoft Word 文档。
    /// </summary>
    Word,

    /// <summary>
    /// Microsoft Excel 文档。
    /// </summary>
    Excel,

    /// <summary>
    /// Adobe 的流行文档文件格式。
    /// </summary>
    Pdf,

    /// <summary>
    /// Used for items that match none of the kinds above.
    /// </summary>
    Unknown,
}
