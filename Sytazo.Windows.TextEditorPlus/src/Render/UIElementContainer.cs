using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Render;

/// <summary>
/// 一个用来承载Visual子控件的容器，不进行任何控件自身直接渲染
/// <br/>
/// This is a Visual container is used to carry visual controls and does not perform any direct rendering.
/// </summary>
public class UIElementContainer : UIElement
{
    private readonly List<DrawingVisualContainer> _elements;

    /// <summary>
    /// 元素列表
    /// </summary>
    public List<DrawingVisualContainer> Elements => _elements;

    /// <summary>
    /// 创建一个新的UIElement，可以选择是否初始化缓存
    /// </summary>
    /// <param name="needCached">是否初始化缓存</param>
    public UIElementContainer(bool needCached = false)
    {
        _elements = new List<DrawingVisualContainer>();
        if (needCached)
        {
            // The bitmap cache renders the children once and reuses the bitmap until they change,
            // with pixel snapping.
            CacheMode = new BitmapCache
            {
                SnapsToDevicePixels = true
            };
        }
    }

    /// <summary>
    /// 在当前容器添加一个Visual子控件
    /// </summary>
    /// <param name="element"></param>
    /// <exception cref="ArgumentNullException"><paramref name="element"/> is null</exception>
    public void AddChild(DrawingVisualContainer element)
    {
        // The item is added to the list before AddVisualChild so that the count and index
        // overrides already see it.
        if (element == null) throw new ArgumentNullException(nameof(element));
        _elements.Add(element);
        AddVisualChild(element);
    }

    protected override void ArrangeCore(Rect finalRect)
    {
        foreach (var element in _elements)
        {
            // Each child is arranged at an empty rect; the children position themselves by their
            // own drawing coordinates.
            element.Arrange(new Rect());
        }
        base.ArrangeCore(finalRect);
    }

    /// <summary>
    /// 给当前容器添加Visual子控件
    /// </summary>
    /// <param name="elements"></param>
    /// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
    public void AddChildren(List<DrawingVisualContainer> elements)
    {
        if (elements == null) throw new ArgumentNullException(nameof(elements));
        elements.ForEach(AddChild);
    }

    /// <summary>
    /// VisualChildrenCount and GetVisualChild must stay in step with _elements for WPF to walk the
    /// tree.
    /// </summary>
    protected override int VisualChildrenCount => _elements.Count;

    protected override Visual GetVisualChild(int index)
    {
        return _elements[index];
    }

    /// <summary>
    /// Returning null makes the container and its children invisible to point hit testing.
    /// </summary>
    protected override HitTestResult? HitTestCore(PointHitTestParameters hitTestParameters)
    {
        return null;
    }

    protected override GeometryHitTestResult? HitTestCore(GeometryHitTestParameters hitTestParameters)
    {
        return null;
    }
}
