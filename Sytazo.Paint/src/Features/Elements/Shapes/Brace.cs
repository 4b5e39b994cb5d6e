/*
 * Draws an open curly brace as one stream geometry through three key points: the two ends and the
 * tip in the middle. The curl height is _heightScale times MinValue; the single control handle
 * sets it, and it is saved as adjust 0. The brace holds no text, and IsMirror flips every arc's
 * sweep direction.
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
/// 大括号
/// </summary>
internal class Brace : ShapeBase
{
    /// <summary>
    /// Curl height as a multiple of MinValue; ClearAndSetControlPoints and DrawPreviewGeometry keep
    /// the curl at most a quarter of Height.
    /// </summary>
    private double _heightScale = 0.2;

    public Brace()
    {
        IsClosed = false;
        IsContainText = false;
        Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke;
        // A reference thickness at or below 0.001 counts as unset and is replaced by 2.
        StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2;
        KeyPoints = new()
        {
            new(50, 0),
            new(0, 100),
            new(50, 200)
        };
    }

    protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
    {
        // Text width is five sevenths of the shape width, e.g. 100 for a width of 140.
        return new()
        {
            Width = 5 / 7.0 * size.Width
        };
    }

    /// <summary>
    /// Arc X radius is half the horizontal gap between key points 0 and 1, 25 for the defaults
    /// (50,0) and (0,100). Unlike DrawPreviewGeometry, this only sets BaseGeometry and requests no
    /// repaint.
    /// </summary>
    public override void RedrawGeometry()
    {
        var height = _heightScale * MinValue;
        var width = Math.Abs(0.5 * (KeyPoints[0].X - KeyPoints[1].X));
        var ellipseSize = new Size(width, height);
        BaseGeometry = CreateBraceGeometry(0, width, height, ellipseSize);
    }

    /// <summary>
    /// 绘制大括号
    /// </summary>
    /// <param name="index">所取绘制点索引（0/1）</param>
    /// <param name="width">圆弧长度</param>
    /// <param name="height">高度</param>
    /// <param name="arcSize">圆弧大小</param>
    /// <returns>大括号Geo</returns>
    private Geometry CreateBraceGeometry(int index, double width, double height, Size arcSize)
    {
        var geo = new StreamGeometry();

        using var context = geo.Open();
        context.BeginFigure(KeyPoints[index], false, false);
        // For index 0 the spine X equals width, 25 with the default points.
        var rightX = index > 0 ? KeyPoints[index].X + width : width; // 临时右坐标,作为第二个圆弧结束点坐标
        // The upper end curls into the spine at the curl height, and the spine then runs straight
        // down to one curl height above the tip.
        context.ArcTo(
            new Point(rightX, height), arcSize, 0, false,
            IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin
        );
        context.LineTo(new Point(rightX, KeyPoints[index + 1].Y - height), true, IsSmoothJoin);
        // Two arcs meet at tip key point 1, leaving and re-entering the spine one curl height on
        // either side of it; the lower half then mirrors the upper half down to key point 2.
        context.ArcTo(
            KeyPoints[index + 1], arcSize, 0, false,
            IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin
        );
        context.ArcTo(
            new Point(rightX, KeyPoints[index + 1].Y + height), arcSize, 0, false,
            IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin
        );
        context.LineTo(new Point(rightX, KeyPoints[index + 2].Y - height), true, IsSmoothJoin);
        context.ArcTo(
            KeyPoints[index + 2], arcSize, 0, false,
            IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin
        );

        return geo;
    }

    /// <summary>
    /// Lowers _heightScale if the curl would exceed a quarter of Height (Height 200 caps it at 50),
    /// then puts the handle on the spine at the curl height.
    /// </summary>
    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();
        if (_heightScale * MinValue > Size.Height / 4.0)
        {
            _heightScale = Size.Height / 4.0 / MinValue;
        }

        ControlPoints.Add(0, new(Math.Abs(KeyPoints[0].X - KeyPoints[1].X) / 2, _heightScale * MinValue));
    }

    /// <summary>
    /// The handle's Y becomes the curl height and the handle is updated in place; RedrawGeometry
    /// does not repaint, so InvalidateVisual follows it here.
    /// </summary>
    public override void DrawPreviewGeometry(int index, Point point)
    {
        var pointY = point.Y;

        // 高度最低为0，最高为1/4大括号总高度
        if (pointY < 0)
        {
            pointY = 0;
        }

        if (pointY > Size.Height / 4)
        {
            pointY = Size.Height / 4;
        }

        _heightScale = pointY / MinValue;
        ControlPoints[index] = new(Math.Abs(KeyPoints[0].X - KeyPoints[1].X) / 2, pointY);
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

        // Only the first adjust's ScaleY is read, matching the single adjust GetGeometrySaveInfo
        // writes.
        _heightScale = adjusts[0].ScaleY;
    }

    public override void SetSymmetry()
    {
        // IsMirror is toggled before the redraw so that every arc's sweep flips along with the
        // mirrored key points.
        IsMirror = !IsMirror;
        SetKeypointsSymmetry();
        RedrawGeometry();
        InvalidateVisual();
    }
}
