namespace Sytazo.Storage;

/// <summary>
/// 储存文件类型 
/// </summary>
public enum StorageFileType
{
    /// <summary>
    /// 内容文件
    /// </summary>
    Content,

    /// <summary>
    /// 缩略图
    /// </summary>
    Thumbnail,
}
