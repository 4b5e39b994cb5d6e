/*
 * Shrinks a bounds rectangle inward by a fixed Thickness, and negative sides enlarge it instead;
 * the tag is ignored. Zero-size bounds, insets that would use up the whole width or height, and
 * any exception all return the bounds unchanged.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Images;

/// <summary>
/// 边框阴影偏移组件
/// </summary>
internal class FrameShadowOffset : IBoundsOffsetController
{
    private readonly Thickness _offset = new(0);

    public FrameShadowOffset(Thickness offset)
    {
        _offset = offset;
    }

    /// <summary>
    /// 偏移量
    /// </summary>
    public virtual Thickness Offset => _offset;

    public Rect Adjust(Rect bounds, object tag)
    {
        try
        {
            if (bounds.Size == new Size(0, 0))
            {
                return bounds;
            }

            // Equal counts as too small: width 10 with left and right of 5 each comes back as is,
            // while (0,0,100,50) with 5 on every side becomes (5,5,90,40).
            if (bounds.Width <= (Offset.Left + Offset.Right))
            {
                return bounds;
            }

            if (bounds.Height <= (Offset.Top + Offset.Bottom))
            {
                return bounds;
            }

            // 按照传入的偏移量 在原本的大小上做一些缩减或者扩张
            return new Rect(new Point(bounds.X + Offset.Left, bounds.Y + Offset.Top)
                , new Size(bounds.Width - Offset.Left - Offset.Right, bounds.Height - Offset.Top - Offset.Bottom));
        }
        catch (Exception)
        {
            return bounds;
        }
    }
}
