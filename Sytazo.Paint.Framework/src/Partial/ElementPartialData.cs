/*
 * Pairs a layout direction with the rectangles of an element's parts. Both values are set once in
 * the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Partial;

public class ElementPartialData
{
    private readonly LayoutDirection _direction;
    private readonly IReadOnlyList<Rect> _rects;

    /// <summary>
    /// 获取当前部件的排列方向
    /// </summary>
    public LayoutDirection Direction => _direction;

    /// <summary>
    /// 获取当前部件的坐标
    /// </summary>
    public IReadOnlyList<Rect> Rect => _rects;

    public ElementPartialData(LayoutDirection direction, [NotNull] IEnumerable<Rect> rects)
    {
        if (rects == null) { throw new ArgumentNullException(nameof(rects)); }
        _direction = direction;
        // A List or other IReadOnlyList is kept as the same instance, so later changes to it show
        // through Rect. Any other sequence is enumerated once here into a new list.
        _rects = rects as IReadOnlyList<Rect> ?? rects.ToList();
    }
}
