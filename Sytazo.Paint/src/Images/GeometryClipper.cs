/*
 * Clips a FrameworkElement to a path, ellipse or rectangle geometry that is refitted to the
 * element's size. Each element keeps its own GeometryClipper in an attached property. Setting that
 * property attaches the clipper and subscribes it to SizeChanged; clearing or replacing it
 * detaches the old clipper and removes the element's Clip. UpdateClip rebuilds the Clip on each
 * size change, using an attached crop provider for paths and an attached adjuster for rectangles
 * when present.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Images;

/// <summary>
/// 处理使用几何绘图对象进行裁剪的能力
/// </summary>
internal sealed class GeometryClipper
{
    /// <summary>
    /// Holds each element's clipper; its change callback is what wires a clipper to the element and
    /// unwires it again.
    /// </summary>
    private static readonly DependencyProperty s_dependencyProperty = DependencyProperty.RegisterAttached(
        "Clipper", typeof (GeometryClipper), typeof (GeometryClipper),
        new PropertyMetadata(null, OnClipperChanged));

    private FrameworkElement _target;

    private Geometry _geometry;

    /// <summary>
    /// Creates or updates the element's clipper, then refits right away to the given size rather
    /// than waiting for the element's next SizeChanged.
    /// </summary>
    internal static void Clip(FrameworkElement element, Geometry geometry, Size size)
    {
        Clip(element, geometry);
        // Non-null here because the call above either found a clipper or stored a new one; a null
        // or unsupported geometry throws before this point.
        var clipper = (GeometryClipper)element.GetValue(s_dependencyProperty);
        clipper.UpdateClip(size);
    }

    internal static void Clear(FrameworkElement element)
    {
        if (element.GetValue(s_dependencyProperty) is not null)
        {
            element.ClearValue(s_dependencyProperty);
        }
    }

    /// <summary>
    /// Clip 更新后转发
    /// </summary>
    /// <param name="d"></param>
    /// <param name="o"></param>
    private static void OnClipperChanged(DependencyObject d, DependencyPropertyChangedEventArgs o)
    {
        var element = d as FrameworkElement;
        var oldValue = o.OldValue as GeometryClipper;
        var newValue = o.NewValue as GeometryClipper;
        // The old clipper is detached first, so its SizeChanged handler is removed and the
        // element's Clip is cleared before the new clipper sets its own.
        oldValue?.Detach();
        if (newValue is null)
        {
            return;
        }

        newValue.Attach(element);
    }

    private static void Clip(FrameworkElement element, Geometry geometry)
    {
        if (geometry is null)
        {
            throw new ArgumentNullException(nameof(geometry));
        }

        // UpdateClip handles only these three geometry types; anything else throws
        // NotSupportedException.
        if (geometry is PathGeometry or EllipseGeometry or RectangleGeometry)
        {
            var clipper = (GeometryClipper)element.GetValue(s_dependencyProperty);
            if (clipper is null)
            {
                clipper = new GeometryClipper(geometry);
                element.SetValue(s_dependencyProperty, clipper);
            }
            else
            {
                // Reusing the attached clipper keeps a single SizeChanged subscription, and the
                // setter refits to the current RenderSize.
                clipper.ClipGeometry = geometry;
            }
        }
        else
        {
            throw new NotSupportedException($"Not Supported Type : {geometry.GetType()}");
        }
    }

    /// <summary>
    /// 裁剪Geometry
    /// </summary>
    public Geometry ClipGeometry
    {
        get => _geometry;
        set
        {
            _geometry = value;
            // During construction no target is attached yet, so no Clip is built until Attach or
            // an explicit UpdateClip.
            if (_target is not null)
            {
                UpdateClip(_target.RenderSize);
            }
        }
    }

    private GeometryClipper(Geometry geometry)
    {
        ClipGeometry = geometry;
    }

        /// <summary>
        /// 关联控件，并进行初始化
        /// </summary>
        /// <param name="target"></param>
        private void Attach(FrameworkElement target)
        {
            _target = target;
            target.SizeChanged += OnSizeChanged;
            // The first Clip is built only when Nearly.Equals finds neither actual dimension equal
            // to 0 within 0.1; otherwise it waits for SizeChanged.
            if (!Nearly.Equals(target.ActualWidth, 0, 0.1) && !Nearly.Equals(target.ActualHeight, 0, 0.1))
            {
                UpdateClip(target.RenderSize);
            }
        }

    private void Detach()
    {
        var target = _target;
        target.SizeChanged -= OnSizeChanged;
        target.ClearValue(UIElement.ClipProperty);
        _target = null;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateClip(e.NewSize);
    }

    private void UpdateClip(Size size)
    {
        // 首先针对特殊的图片进行特殊的缩放处理
        if (ClipGeometry is PathGeometry pathGeometry)
        {
            // This succeeds only when the element has a PictureCropToShapeInfo and its Parent is a
            // FrameworkElement. The crop geometry is then built for the parent's size, not the
            // size passed in.
            if (TryGetPictureCropToShapeProvider(out var cropToShapeInfo, out var pictureSize))
            {
                // 特殊处理
                var geometry = cropToShapeInfo.GetClipGeometry(pictureSize);
                if (geometry is not null)
                {
                    var transformGroup = new TransformGroup();

                    if (pathGeometry.Transform is not null)
                    {
                        transformGroup.Children.Add(pathGeometry.Transform);
                    }

                    // The path's own transform comes first in the group, then a shift by the
                    // negated left and top of the crop geometry's bounds, which puts its top-left
                    // at the origin.
                    transformGroup.Children.Add(new TranslateTransform(-geometry.Bounds.Left, -geometry.Bounds.Top));
                    geometry.Transform = transformGroup;
                }
                // If the provider returns null, the element's Clip is set to null.
                _target.Clip = geometry;
            }
            else
            {
                var result = GeometryHelper.GetResizeGeometry(pathGeometry, size);
                _target.Clip = result;
            }
        }
        else if (ClipGeometry is EllipseGeometry)
        {
            // Builds an inscribed ellipse that fills the size: 120×80 gives centre (60,40) with
            // radii 60 and 40.
            var result = new EllipseGeometry();
            var radiusX = size.Width / 2;
            var radiusY = size.Height / 2;
            result.Center = new Point(radiusX, radiusY);
            result.RadiusX = radiusX;
            result.RadiusY = radiusY;
            _target.Clip = result;
        }
        else if (ClipGeometry is RectangleGeometry rectangleGeometry)
        {
            var location = new Point(0, 0);
            // An adjuster attached to the rectangle geometry decides the shape, for example a
            // corner radius that scales with the size.
            var adjuster = GeometryHelper.GetGeometryAdjuster(rectangleGeometry);
            if (adjuster is not null)
            {
                _target.Clip = adjuster.Adjust(rectangleGeometry, location, size);
            }
            else
            {
                // Otherwise the rectangle takes the full size from (0,0) and keeps its original
                // corner radii.
                _target.Clip = new RectangleGeometry(new Rect(location, size), rectangleGeometry.RadiusX,
                    rectangleGeometry.RadiusY);
            }
        }
    }

    #region PictureCropToShapeInfoProperty dp

    /// <summary>
    /// 图片根据形状裁剪的提供器
    /// </summary>
    public static readonly DependencyProperty PictureCropToShapeInfoProperty =
        DependencyProperty.RegisterAttached("PictureCropToShapeInfo", typeof (PictureCropToShapeInfo),
            typeof (GeometryClipper), new PropertyMetadata(null));

    /// <summary>
    /// 设置图片根据形状裁剪的提供器
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public static void SetPictureCropToShapeInfo(DependencyObject element, PictureCropToShapeInfo value)
        => element.SetValue(PictureCropToShapeInfoProperty, value);

    /// <summary>
    /// 获取图片根据形状裁剪的提供器
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static PictureCropToShapeInfo GetPictureCropToShapeInfo(DependencyObject element)
        => element.GetValue(PictureCropToShapeInfoProperty) as PictureCropToShapeInfo;

    /// <summary>
    /// 尝试获取
    /// </summary>
    /// <param name="cropToShapeInfo"></param>
    /// <param name="pictureSize"></param>
    /// <returns></returns>
    private bool TryGetPictureCropToShapeProvider(out PictureCropToShapeInfo cropToShapeInfo,
        out Size? pictureSize)
    {
        // 拿到容器中的值
        cropToShapeInfo = GetPictureCropToShapeInfo(_target);
        // 拿到父级的大小
        pictureSize = (_target.Parent as FrameworkElement)?.RenderSize;

        return cropToShapeInfo is not null && pictureSize is not null;
    }
    #endregion
}
