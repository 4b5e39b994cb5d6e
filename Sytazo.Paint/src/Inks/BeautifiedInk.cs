/*
 * Renders a WPF ink stroke as filled polygons whose width follows stylus pressure. While writing,
 * geometry pieces passed to AddGeometry and ReplaceGeometry collect in a nested PathInk canvas,
 * and OnRender itself draws only strokes of one or two points. End removes that canvas and
 * switches to redrawing the whole stroke with Bezier smoothing. During erasing the temporary
 * strokes are drawn instead, and CreateNewInkOnErased turns them into new inks. The save info
 * holds thickness, color, points and the start and end flags.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Inks.Shapes;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Canvas = System.Windows.Controls.Canvas;
using Path = System.Windows.Shapes.Path;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 表示美化笔迹。
/// </summary>
internal class BeautifiedInk : Ink, IElementSaveInfo, ISavable<BeautifiedInkSaveInfo>
{
    /// <summary>
    /// Exists only between a writing construction and End; it is null otherwise, which is why
    /// AddGeometry and ReplaceGeometry check IsWriting first.
    /// </summary>
    [CanBeNull]
    private PathInk _pathInk;

    public BeautifiedInk(Stroke stroke, bool isWriting = false) : base(stroke)
    {
        // A stroke begun by live writing owns its real start point; its end point is granted only
        // by End.
        HasStartPoint = isWriting;
        IsWriting = isWriting;
        if (isWriting)
        {
            // Added as a visual child so that pieces of the stroke show up before the stroke is
            // finished.
            _pathInk = new PathInk(stroke.DrawingAttributes);
            this.Children.Add(_pathInk);
        }

        ElementSaveInfoProvider = this.GetElementSaveInfoProvider<BeautifiedInkSaveInfo>();
    }

    /// <summary>
    /// 0 参数的构造函数。
    /// </summary>
    public BeautifiedInk()
    {
        ElementSaveInfoProvider = this.GetElementSaveInfoProvider<BeautifiedInkSaveInfo>();
    }

    private bool HasStartPoint { get; set; }

    private bool HasEndPoint { get; set; }

    private bool IsWriting { get; set; }

    /// <summary>
    /// 笔迹的绘制方法。
    /// </summary>
    /// <param name="drawingContext">绘图上下文。</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
        var width = this.InnerStroke.DrawingAttributes.Width;
        var color = this.InnerStroke.DrawingAttributes.Color;
        var solidColorBrush = new SolidColorBrush(color);
        solidColorBrush.Freeze();

        void DrawStroke(Stroke stroke)
        {
            var points = stroke.StylusPoints;
            // Each point's width is its pressure factor times the attribute width, so a pressure
            // of 0.5 with width 4 gives 2.
            var widthPoints = points.Select(x => new PointWithWidth(x.X, x.Y, x.PressureFactor * width)).ToArray();

            var polygonGenerator = new PolygonGenerator.MergePoly();

            // One or two points are too few for the Bezier windows, so each becomes a single
            // polygon drawn directly.
            if (points.Count < 3)
            {
                if (points.Count == 1)
                {
                    var path = GetPathGeometry(PolygonGenerator.get_stroke_polygon(
                        new List<PointWithWidth> { widthPoints[0] }, ref polygonGenerator, out var _));
                    path.Freeze();
                    drawingContext.DrawGeometry(solidColorBrush, null, path);
                }
                else if (points.Count == 2)
                {
                    var path = GetPathGeometry(PolygonGenerator.get_stroke_polygon(
                        new List<PointWithWidth> { widthPoints[0], widthPoints[1] }, ref polygonGenerator,
                        out var _));
                    path.Freeze();
                    drawingContext.DrawGeometry(solidColorBrush, null, path);
                }

                return;
            }

            //画笔,必须要第一个点作为起点,不然第二个点会出现外扩
            var prev = widthPoints[0];

            // Only a fragment whose last point is the original stroke's last point counts as
            // ending, so erased pieces cut in the middle keep an open end.
            var hasEndPoint = HasEndPoint && points[^1] == InnerStroke.StylusPoints[^1];
            var pathGeometryList = new List<PathGeometry>();
            // Each pass interpolates a growing prefix of three or more points, starting from the
            // previous pass's last point. With 5 points, i runs 0 to 2 over windows of 3, 4 and 5
            // points, and only i = 2 passes the end flag.
            for (var i = 0; i < widthPoints.Length - 2; i++)
            {
                var result = BezierPointInterpolation.bezier_interpolation(
                    i == widthPoints.Length - 3 && hasEndPoint, new ArraySegment<PointWithWidth>(widthPoints, 0, i + 3), prev);
                prev = result[^1];

                var poly = PolygonGenerator.get_stroke_polygon(result, ref polygonGenerator, out var hasScissored);
                // When the generator reports no scissoring, the new piece has been merged into
                // WholePoly, so that combined polygon replaces the last geometry in the list.
                if (!hasScissored)
                {
                    poly = polygonGenerator.WholePoly;
                    pathGeometryList.RemoveAt(pathGeometryList.Count - 1);
                }

                var path = GetPathGeometry(poly);
                path.Freeze();

                pathGeometryList.Add(path);
            }

            // Without a true end point, the smoothed curve stops short of the final sample, so a
            // straight piece joins prev to the last point.
            if (!hasEndPoint)
            {
                var poly = PolygonGenerator.get_stroke_polygon(
                    new List<PointWithWidth> { prev, widthPoints[^1] }, ref polygonGenerator,
                    out var hasScissored);
                if (!hasScissored)
                {
                    poly = polygonGenerator.WholePoly;
                    pathGeometryList.RemoveAt(pathGeometryList.Count - 1);
                }

                var path = GetPathGeometry(poly);
                path.Freeze();

                pathGeometryList.Add(path);
            }

            foreach (var geometry in pathGeometryList)
            {
                drawingContext.DrawGeometry(solidColorBrush, null, geometry);
            }
        }

        var ink = this as IErasableInk;

        if (IsWriting)
        {
            // Longer strokes are shown by the PathInk children while writing, so only short
            // strokes are drawn here.
            if (InnerStroke.StylusPoints.Count < 3)
            {
                var path = InnerStroke;
                if (path.StylusPoints.Count == 1)
                {
                    // The clone keeps the stored stroke unchanged while its lone point is drawn
                    // with a fixed pressure of 0.5.
                    path = path.Clone();
                    path.StylusPoints[0] = path.StylusPoints[0] with { PressureFactor = 0.5f };
                }

                DrawStroke(path);
            }
        }
        else if (ink.IsErasing)
        {
            // The temporary strokes hold what remains after erasing, so they are drawn in place of
            // the whole stroke.
            foreach (var stroke in ink.TempInkContainer)
            {
                DrawStroke(stroke);
            }
        }
        else
        {
            DrawStroke(this.InnerStroke);
        }
    }

    /// <summary>
    /// Needs at least one point; the polygon becomes a single closed figure, and nonzero filling
    /// keeps overlapping parts filled.
    /// </summary>
    private static PathGeometry GetPathGeometry(IReadOnlyList<Point> strokePolygon)
    {
        return new PathGeometry(new[]
            {
                new PathFigure(strokePolygon[0],
                    strokePolygon.Skip(1).Select(x => new LineSegment(x, true)), true) { }
            }) //可重叠
            { FillRule = FillRule.Nonzero };
    }

    /// <summary>
    /// 结束生成笔迹。
    /// </summary>
    public void End()
    {
        // After this, OnRender takes the full DrawStroke path and may apply the end flag at the
        // last point.
        this.HasEndPoint = true;
        this.IsWriting = false;

        this.Children.Remove(_pathInk);
        _pathInk = null;
        // Assigned to itself so that the base property setter runs again for the finished stroke.
        InnerStroke = InnerStroke;
        InvalidateVisual();
    }


    /// <summary>
    /// 当被橡皮擦擦除后，此方法会被调用。
    /// </summary>
    /// <returns>被擦除后基于原来的笔迹生成的新元素。</returns>
    public override IEnumerable<Element> CreateNewInkOnErased()
    {
        // Each distinct leftover stroke becomes a new ink placed right after this one in the level
        // order.
        return ((IErasableInk)this).TempInkContainer
            .Distinct()
            .Select(temp =>
            {
                var ink = new BeautifiedInk(temp)
                {
                };
                LevelManager.SetInitializedLevelProperties(ink, new InitializedLevelProperties(this, InsertAction.After));
                // The start and end flags carry over only to a fragment that still shares the
                // original's first or last point.
                if (HasStartPoint && temp.StylusPoints[0] == InnerStroke.StylusPoints[0])
                {
                    ink.HasStartPoint = true;
                }

                if (HasEndPoint && temp.StylusPoints[^1] == InnerStroke.StylusPoints[^1])
                {
                    ink.HasEndPoint = true;
                }

                return ink;
            }).ToList();
    }

    /// <summary>
    /// Holds flattened, finished geometry in one canvas and the still-changing pieces in a live
    /// geometry group in another, so only recent pieces stay editable.
    /// </summary>
    private class PathInk : Canvas
    {
        private readonly Canvas _mergedPaths;
        private readonly GeometryGroup _tempPathGroup;
        private readonly SolidColorBrush _color;
        private int _groupCount = 0;

        public PathInk(DrawingAttributes drawingAttributes)
        {
            _mergedPaths = new Canvas { SnapsToDevicePixels = false, UseLayoutRounding = false };
            var panel = new Canvas { SnapsToDevicePixels = false, UseLayoutRounding = false };
            _tempPathGroup = new GeometryGroup { FillRule = FillRule.Nonzero };

            Children.Add(_mergedPaths);
            Children.Add(panel);
            _color = new SolidColorBrush(drawingAttributes.Color);
            _color.Freeze();

            panel.Children.Add(new Path { Data = _tempPathGroup, Fill = _color, });
        }

        public void AddPath(PathGeometry path)
        {
            // After 18 pieces the group is outlined into one frozen geometry and moved to the
            // merged canvas, which keeps the live group small.
            if (_groupCount >= 18)
            {
                var flattenedTempGroup = _tempPathGroup.GetOutlinedPathGeometry();
                flattenedTempGroup.Freeze();
                _mergedPaths.Children.Add(new Path { Data = flattenedTempGroup, Fill = _color });
                _tempPathGroup.Children.Clear();
                _groupCount = 0;
            }

            _tempPathGroup.Children.Add(path);
            _groupCount++;
        }

        /// <summary>
        /// The group must not be empty; it is never empty after AddPath, because a flush clears it
        /// before the new piece is added.
        /// </summary>
        public void ReplacePath(PathGeometry path)
        {
            _tempPathGroup.Children.RemoveAt(_tempPathGroup.Children.Count - 1);
            _tempPathGroup.Children.Add(path);
        }
    }

    /// <summary>
    /// 书写过程中，将路径几何图形添加至正在书写的笔迹。
    /// </summary>
    /// <param name="pathGeometry">待添加的路径几何图形。</param>
    public void AddGeometry(PathGeometry pathGeometry)
    {
        if (IsWriting)
            _pathInk.AddPath(pathGeometry);
    }

    /// <summary>
    /// 书写过程中，替换正在书写的笔迹中最后添加的路径几何图形。
    /// </summary>
    /// <param name="pathGeometry">待替换的路径几何图形。</param>
    public void ReplaceGeometry(PathGeometry pathGeometry)
    {
        if (IsWriting)
            _pathInk.ReplacePath(pathGeometry);
    }

    /// <inheritdoc />
    public IElementSaveInfoProvider ElementSaveInfoProvider { get; }

    /// <summary>
    /// IsWriting is not saved, so a loaded ink always renders through the full stroke path.
    /// </summary>
    BeautifiedInkSaveInfo ISavable<BeautifiedInkSaveInfo>.GetSaveInfo()
    {
        return new BeautifiedInkSaveInfo
        {
            Thickness = this.InnerStroke.DrawingAttributes.Width,
            Foreground = this.InnerStroke.DrawingAttributes.Color,
            Points = this.InnerStroke.StylusPoints,
            HasStartPoint = this.HasStartPoint,
            HasEndPoint = this.HasEndPoint
        };
    }

    void ISavable<BeautifiedInkSaveInfo>.SetSaveInfo(BeautifiedInkSaveInfo saveInfo)
    {
        // Width and height both take the saved thickness.
        this.InnerStroke = new Stroke(saveInfo.Points, new DrawingAttributes
        {
            Width = saveInfo.Thickness,
            Height = saveInfo.Thickness,
            Color = saveInfo.Foreground
        });
        this.HasStartPoint = saveInfo.HasStartPoint;
        this.HasEndPoint = saveInfo.HasEndPoint;
    }
}
