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
}
