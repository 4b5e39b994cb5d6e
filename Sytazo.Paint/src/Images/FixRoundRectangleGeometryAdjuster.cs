/*
 * Rebuilds a rectangle geometry as a rounded rectangle at the given location and size. Both corner
 * radii equal the smaller side times RadiusRatio, and any failure is logged and the input geometry
 * is returned.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.IO;

namespace Sytazo.Paint.Images;

/// <summary>
/// 修复圆角 Rect 大小组件
/// </summary>
internal class FixRoundRectangleGeometryAdjuster : IGeometryAdjuster<RectangleGeometry>
{
    private double _radiusRatio;

    /// <summary>
    /// 圆半弧制作
    /// </summary>
    public double RadiusRatio
    {
        get => _radiusRatio;
        set => _radiusRatio = value;
    }

    public FixRoundRectangleGeometryAdjuster(double radiusRatio)
    {
        RadiusRatio = radiusRatio;
    }

    public RectangleGeometry Adjust(RectangleGeometry rectangleGeometry, Point location, Size baseSize)
    {
        try
        {
            var minWH = baseSize.Width > baseSize.Height ? baseSize.Height : baseSize.Width;
            // A smaller side of 1 or less leaves the input geometry untouched.
            if (minWH <= 1)
            {
                return rectangleGeometry;
            }

            // 根据倍数来计算
            var newRadius = minWH * RadiusRatio;
            // Example: 200×100 with ratio 0.1 gives a radius of 10.
            return new RectangleGeometry(new Rect(location, baseSize), newRadius, newRadius);
        }
        catch (Exception e)
        {
            Log.Error("Error in FixRoundRectangleGeometryAdjuster", e);
            return rectangleGeometry;
        }
    }
}
