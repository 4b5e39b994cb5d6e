/*
 * Base for line-like shapes; it keeps their size strictly positive and chooses a line cap from
 * whether the shape is closed when none is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
///     线条的基类
/// </summary>
public abstract class LineShapeBase : ShapeBase
{
    public const double Minimum = 2d;
    private const double MinSizePositive = 1e-3; // 浮点数的单精度为 7-8 位十进精度；这里是足够安全的近似值
    public List<bool> ShapeNodeIsBalance { get; set; } = new List<bool>();

    /// <summary>
    /// Clamps each dimension to at least 1e-3, so a flat line of height 0 gets height 0.001;
    /// LineShape later divides key points by this size when saving.
    /// </summary>
    protected override void SetSize(double width, double height)
    {
        // 不让生成一个为 0 的关键点
        Size = new Size(System.Math.Max(width, MinSizePositive),
            System.Math.Max(height, MinSizePositive));
    }

    /// <summary>
    /// An explicit LineCap wins; otherwise open lines get flat caps and closed lines round caps.
    /// </summary>
    protected override PenLineCap GetPenLineCap()
    {
        if (LineCap == null)
        {
            if (!IsClosed)
            {
                return PenLineCap.Flat;
            }

            return PenLineCap.Round;
        }

        return LineCap.Value;
    }

    /// <summary>
    /// LineShape overrides this to add its arrow geometry to the base geometry.
    /// </summary>
    public virtual Geometry GetRenderGeometry()
    {
        return GetBaseGeometry();
    }
}
