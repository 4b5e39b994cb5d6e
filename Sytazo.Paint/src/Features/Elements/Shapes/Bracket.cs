/*
 * Draws an open square bracket as one stream geometry: rounded corners at top and bottom joined by
 * a vertical edge at key point 1's X. The corner height is _heightScale times MinValue. One handle
 * adjusts it, the code limits it to half of Height, and it is saved as adjust 0. The bracket holds
 * no text, and IsMirror swaps the sweep directions and the side the handle sits on.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 中括号
/// </summary>
internal class Bracket : ShapeBase
{
    /// <summary>
    /// 中括号横向高度比例（基于中括号总高度）
    /// </summary>
    private double _heightScale = 0.3;

    public Bracket()
    {
        IsClosed = false;
        IsContainText = false;
        Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke;
        StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2;
        KeyPoints = new()
        {
            new(50, 0),
            new(0, 100),
            new(50, 200)
        };
    }

    /// <summary>
    /// Only rebuilds BaseGeometry; DrawPreviewGeometry and SetSymmetry call InvalidateVisual
    /// themselves afterwards.
    /// </summary>
    public override void RedrawGeometry()
    {
        BaseGeometry = DrawBracketGeometry();
    }

    /// <summary>
    /// 绘制 "中" 括号
    /// </summary>
    /// <returns>"中"括号geo</returns>
    private Geometry DrawBracketGeometry()
    {
        var geometry = new StreamGeometry();
        var height = _heightScale * MinValue;
        // Corner arcs take the full horizontal gap between key points 0 and 1 as their X radius,
        // 50 for the defaults, and the corner height as their Y radius.
        var ellipseSize = new Size(Math.Abs(KeyPoints[0].X - KeyPoints[1].X), height); // 椭圆形半径

        using (var context = geometry.Open())
        {
            // For i = 0 this traces key point 0, an arc to the vertical edge at the corner height,
            // the edge down to Height minus that height, and an arc out to key point 2.
            for (var i = 0; i < 3; i += 3)
            {
                context.BeginFigure(KeyPoints[i], false, false);
                // For i = 0 both corners sweep counterclockwise when unmirrored and clockwise when
                // mirrored.
                if (!IsMirror)
                {
                    context.ArcTo(
                        new(KeyPoints[i + 1].X, height), ellipseSize, 0, false,
                        i > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin
                    );
                    context.LineTo(new(KeyPoints[i + 1].X, Size.Height - height), true, IsSmoothJoin);
                    context.ArcTo(
                        KeyPoints[i + 2], ellipseSize, 0, false,
                        i > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin
                    );
                }
                else
                {
                    context.ArcTo(
                        new(KeyPoints[i + 1].X, height), ellipseSize, 0, false,
                        i > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin
                    );
                    context.LineTo(new(KeyPoints[i + 1].X, Size.Height - height), true, IsSmoothJoin);
                    context.ArcTo(
                        KeyPoints[i + 2], ellipseSize, 0, false,
                        i > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin
                    );
                }
            }

            return geometry;
        }
    }

    /// <summary>
    /// Lowers _heightScale if the corner would exceed half of Height (Height 200 caps it at 100),
    /// then puts the handle on the left edge, or on the right edge when mirrored, at the corner
    /// height.
    /// </summary>
    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();
        if (_heightScale * MinValue > Size.Height / 2.0)
        {
            _heightScale = Size.Height / 2.0 / MinValue;
        }

        var height = _heightScale * MinValue;
        ControlPoints.Add(0, !IsMirror ? new(0, height) : new(Size.Width, height));
    }

    public override void DrawPreviewGeometry(int index, Point point)
    {
        // 高度最低为0，最高为1/2中括号总高度
        var pointY = point.Y;
        if (pointY < 0)
        {
            pointY = 0.0;
        }
        else if (pointY > 0.5 * Size.Height)
        {
            pointY = 0.5 * Size.Height;
        }

        // Handle Y becomes the corner height; the handle's X follows key point 1 when unmirrored
        // or the right edge when mirrored.
        _heightScale = pointY / MinValue;
        ControlPoints[index] = new(IsMirror ? Size.Width : KeyPoints[1].X, _heightScale * MinValue);
        RedrawGeometry();
        InvalidateVisual();
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        return new PresetGeometry
        {
            GeometryType = ShapeType.ToString(),
            Adjusts =
            [
                new()
                {
                    Id = "0",
                    ScaleY = _heightScale
                }
            ]
        };
    }

    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
    {
        if (saveInfo.Geometry == null)
        {
            return;
        }

        var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
        if (adjusts == null)
        {
            return;
        }

        // Only the first adjust's ScaleY is read, the one value GetGeometrySaveInfo writes.
        _heightScale = adjusts[0].ScaleY;
    }

    public override void SetSymmetry()
    {
        IsMirror = !IsMirror;
        SetKeypointsSymmetry();
        RedrawGeometry();
        InvalidateVisual();
        // Control points are rebuilt last because the handle's X depends on the new IsMirror
        // value.
        ClearAndSetControlPoints();
    }
}
