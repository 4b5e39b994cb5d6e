namespace Sytazo.Paint;

/// <summary>
/// 幻灯片版式枚举
/// </summary>
public enum SlideLayoutType
{
    /// <summary>
    /// 空白版式
    /// </summary>
    Blank = 0,

    /// <summary>
    /// 仅标题版式
    /// </summary>
    TitleOnly,

    /// <summary>
    /// 标题版式
    /// </summary>
    TitleSlide,

    /// <summary>
    /// 标题和内容版式
    /// </summary>
    TitleAndContent,

    /// <summary>
    /// 仅内容版式
    /// </summary>
    ContentOnly,

    /// <summary>
    /// 比较版式
    /// </summary>
    Comparision,
}
