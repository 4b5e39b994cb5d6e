namespace Sytazo.Net.WebServices.Courseware;

/// <summary>
/// Unknown is only meaningful together with the category field; the Content type's use depends on
/// that category.
/// </summary>
public enum CoursewareFileType
{
    /// <summary>
    /// 未知类型，类型为该值时需要和场景字段（category）一同解析得出实际类型。
    /// </summary>
    Unknown,

    /// <summary>
    /// 当场景字段值为"esctl"时，content类型是用来存储ESCTL文件。
    /// 当场景字段值为"cwware"时，content类型是用来存储CWWARE文件。
    /// </summary>
    Content,

    /// <summary>
    /// 互动课件创作过程中引入的资源文件。
    /// </summary>
    Resource,

    /// <summary>
    /// 使用互动课件创作工具教学后保存的缩略图文件。
    /// </summary>
    Thumbnail
}
