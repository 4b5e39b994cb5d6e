namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 文件过滤类型。
/// </summary>
public enum EasiFilterType
{
    /// <summary>
    /// 所有媒体文件。
    /// </summary>
    Media,

    /// <summary>
    /// 所有图像文件。
    /// </summary>
    Image,

    /// <summary>
    /// 所有音频文件。
    /// </summary>
    Audio,

    /// <summary>
    /// 所有视频文件。
    /// </summary>
    Video,

    /// <summary>
    /// 所有音频和视频。
    /// </summary>
    AudioVideo,

    /// <summary>
    /// 文件文档（.enb）。
    /// </summary>
    Enb,

    /// <summary>
    /// PowerPoint 文档。
    /// </summary>
    Ppt,

    /// <summary>
    /// Word 文档。
    /// </summary>
    Doc,

    /// <summary>
    /// Pdf 文档。
    /// </summary>
    Pdf,

    /// <summary>
    /// Excel 文档。
    /// </summary>
    Xls,

    /// <summary>
    /// 白板接收的文件，包括文件文档（.enb）、Pdf、PowerPoint、Excel、Word、图像文件。
    /// </summary>
    EditingAll,

    /// <summary>
    /// 直播接收文件，包括图片、视频和音频。
    /// </summary>
    DisplayAll,

    /// <summary>
    /// 文件文档（.enb）、Pdf、PowerPoint、Excel、Word、图像文件。
    /// </summary>
    EditingFile,

    /// <summary>
    /// 图片、视频和音频。
    /// </summary>
    DisplayFile,

    /// <summary>
    /// 白板收集箱接收文件，包括文件文档（.enb）、Pdf、PowerPoint、Excel、Word、图像文件、视频和音频。
    /// </summary>
    InnerBoardFile,
}
