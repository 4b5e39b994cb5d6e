namespace Sytazo.Paint.Features;

/// <summary>
/// 元素在拖拽时可能具有的行为
/// </summary>
public enum ElementBehaviorOnManipulation
{
    /// <summary>
    /// 无
    /// </summary>
    None = 0,

    /// <summary>
    /// 拖拽元素
    /// </summary>
    ElementManipulation = 1,

    /// <summary>
    /// 拖拽幻灯片
    /// </summary>
    SlideManipulation = 2,

    /// <summary>
    /// Drags the slide when no finger is on an element; a gesture that starts on an element is left
    /// to the element.
    /// </summary>
    Auto = 3,
}
