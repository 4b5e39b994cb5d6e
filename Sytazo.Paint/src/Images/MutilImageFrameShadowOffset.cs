/*
 * Insets a bounds rectangle by one of several Thickness values, chosen by the
 * ImageRahmenWidthIndex of an ImageRahmenInfo tag. Zero-size bounds, any other tag, an index with
 * no matching entry, insets that would use up the width or height, and any exception all return
 * the bounds unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Images;

/// <summary>
/// 多张图片边框阴影偏移
/// </summary>
internal class MutilImageFrameShadowOffset : IBoundsOffsetController
{
    private readonly List<Thickness> _offsetList;
    private readonly int _count;

    /// <summary>
    /// 偏移量
    /// </summary>
    public List<Thickness> OffsetList => _offsetList;

    /// <summary>
    /// 长度
    /// </summary>
    public int Count => _count;

    /// <summary>
    /// 偏移量
    /// </summary>
    /// <param name="offsetList"></param>
    public MutilImageFrameShadowOffset(List<Thickness> offsetList)
    {
        _offsetList = offsetList;
        // Count is fixed here, so the lookup in Adjust scans only the entries present at
        // construction.
        _count = offsetList.Count;
    }

    /// <summary>
    /// 偏移 边框
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="tag"></param>
    public Rect Adjust(Rect bounds, object tag)
    {
        try
        {
            if (bounds.Size == new Size(0, 0))
            {
                return bounds;
            }

            if (tag is ImageRahmenInfo imageRahmenInfo)
            {
                for (var i = 0; i < Count; i++)
                {
                    // The index is 1-based: index 1 selects OffsetList[0], and 0 or a value above
                    // Count matches nothing.
                    if (imageRahmenInfo.ImageRahmenWidthIndex == (i + 1))
                    {
                        return Adjust(bounds, OffsetList[i]);
                    }
                }
            }

            return bounds;
        }
        catch (Exception)
        {
            return bounds;
        }
    }

    /// <summary>
    /// 偏移坐标
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="offset"></param>
    private Rect Adjust(Rect bounds, Thickness offset)
    {
        // Equal counts as too small: width 10 with left and right of 5 each comes back as is,
        // while (0,0,100,50) inset by 5 on every side becomes (5,5,90,40).
        if (bounds.Width <= (offset.Left + offset.Right))
        {
            return bounds;
        }

        if (bounds.Height <= (offset.Top + offset.Bottom))
        {
            return bounds;
        }

        // 按照传入的偏移量 在原本的大小上做一些缩减或者扩张
        return new Rect(new Point(bounds.X + offset.Left, bounds.Y + offset.Top)
            , new Size(bounds.Width - offset.Left - offset.Right, bounds.Height - offset.Top - offset.Bottom));
    }
}
