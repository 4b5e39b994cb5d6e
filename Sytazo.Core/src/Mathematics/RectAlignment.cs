/*
 * Three enums name how a rectangle placed inside another is stretched (none, fill, uniform,
 * uniform to fill) and how it is aligned on each axis.
 */
namespace Sytazo.Mathematics
{
    /// <summary>
    /// 矩形放入另一个矩形时的拉伸方式。
    /// </summary>
    public enum RectStretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill,
    }

    /// <summary>
    /// 矩形在横轴方向的对齐方式。
    /// </summary>
    public enum RectHorizontalAlignment
    {
        Left,
        Center,
        Right,
    }

    /// <summary>
    /// 矩形在纵轴方向的对齐方式。
    /// </summary>
    public enum RectVerticalAlignment
    {
        Top,
        Center,
        Bottom,
    }
}
