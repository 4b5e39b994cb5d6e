/*
 * Attaches a nullable SlideManipulationInfo to any DependencyObject through a static get/set pair.
 * The attached property is registered with ManipulationGestureFilter as its owner type and
 * defaults to null. SlideManipulationInfo is an immutable holder for one offset and one uniform
 * scale, and it exposes that scale as ScaleX and ScaleY too.
 */
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features;

/// <summary>
/// 滑块级别的手势操作的辅助类。
/// </summary>
public static class SlideManipulationHelper
{
    /// <summary>
    /// 设置属性。
    /// </summary>
    /// <param name="element">依赖属性的宿主。</param>
    /// <param name="value">要设置的值。</param>
    public static void SetSlideManipulationInfo(DependencyObject element, [CanBeNull] SlideManipulationInfo value)
    {
        // Passing null stores null, which matches the property's default.
        element.SetValue(SlideManipulationInfoProperty, value);
    }

    /// <summary>
    /// 获取属性。
    /// </summary>
    /// <param name="element">依赖属性的宿主。</param>
    /// <returns>属性的值。</returns>
    [CanBeNull]
    public static SlideManipulationInfo GetSlideManipulationInfo(DependencyObject element)
    {
        // This returns null on any element where the value was never set or was set to null.
        return (SlideManipulationInfo)element.GetValue(SlideManipulationInfoProperty);
    }

    /// <summary>
    /// 标识 SlideManipulationInfo 属性，是一种依赖属性。
    /// </summary>
    private static readonly DependencyProperty SlideManipulationInfoProperty =
        DependencyProperty.RegisterAttached(nameof(SlideManipulationInfoProperty).Replace("Property", ""),
            typeof(SlideManipulationInfo), typeof(ManipulationGestureFilter),
            new PropertyMetadata(null));
}

/// <summary>
/// 包含滑块手势变化信息。
/// </summary>
public class SlideManipulationInfo
{
    /// <summary>
    /// Both values are set once in the constructor and never change afterwards.
    /// </summary>
    private readonly Vector _previousOffset;
    private readonly double _previousScale;

    public SlideManipulationInfo(Vector offset, double scale)
    {
        this._previousOffset = offset;
        this._previousScale = scale;
    }

    public Vector Offset => _previousOffset;

    public double Scale => _previousScale;

    /// <summary>
    /// Both axis scales return the same uniform Scale, so this type cannot describe a different
    /// scale per axis.
    /// </summary>
    public double ScaleX => Scale;

    public double ScaleY => Scale;
}
