/*
 * Represents a freehand path whose geometry lives in a FreeShapeRenderer. The renderer is filled
 * either by parsing saved path mini-language text or by replaying key points as M, L, Q, C and Z
 * commands. Loading a save parses the path, then decides whether the shape is simple enough to
 * edit. If it is, the path is flattened into key points plus BezierInfos; otherwise key points are
 * emptied, and resizing and mirroring scale the path itself through
 * GeometryScalingVisitorDecorator. Key points are cached in _lastPoints so that a redraw rebuilds
 * the path only when they actually moved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Mathematics;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
///     自由曲线（画笔）
/// </summary>
public class FreeShape : LineShapeBase
{
    /// <summary>
    /// Holds the current path; BaseGeometry, the saved path text and both edit conversions read
    /// from it.
    /// </summary>
    private readonly FreeShapeRenderer _freeShapeRenderer = new();
    /// <summary>
    /// Copy of the key points last turned into a path, compared within 0.001 so that unchanged
    /// points skip a rebuild.
    /// </summary>
    private readonly List<Point> _lastPoints = new();
    /// <summary>
    /// True only while SetGeometrySaveInfo assigns KeyPoints, so ConvertLegacyBezierInfosToPathData
    /// merely records them instead of replacing the parsed path.
    /// </summary>
    private bool _keyPointChangesByThis = false;
    private BezierInfos _legacyBezierInfos = null!;

    /// <summary>
    /// 进行初始化。
    /// </summary>
    public FreeShape()
    {
        // Turns off the base-class geometry cache; BaseGeometry is reassigned from the renderer on
        // load and on every redraw.
        IsGeometryCacheSupported = false;
    }

    /// <summary>
    /// Records which key-point indices start a Bezier segment and of which kind; filled by
    /// TryConvertPathDataToLegacyBezierInfos and read by ConvertLegacyBezierInfosToPathData.
    /// </summary>
    public BezierInfos LegacyBezierInfos
    {
        get => _legacyBezierInfos;
        set => _legacyBezierInfos = value;
    }

    [Obsolete("BezierInfos 属性不能满足完全路径解析的需要，如果仍要使用，请改为 LegacyBezierInfos。")]
    public BezierInfos BezierInfos => LegacyBezierInfos;

    /// <summary>
    /// True when the path has more than one figure, for example a stroke made of two separate
    /// pieces; such paths are never made editable.
    /// </summary>
    public bool HasMultipleSegments => _freeShapeRenderer.PathGeometry.Figures.Count > 1;

    /// <summary>
    /// Starts true and is recomputed on each load; when false, KeyPoints is empty and size and
    /// mirror changes act on the path directly.
    /// </summary>
    public bool IsEditSupport { get; private set; } = true;

    /// <summary>
    /// 获取图形的保存信息。
    /// </summary>
    /// <returns></returns>
    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        // Saves the path as mini-language text taken from the renderer, tagged with the shape type
        // name; SetGeometrySaveInfo parses the same text back.
        var geometry = new CustomGeometry
        {
            GeometryType = ShapeType.ToString(),
            Path = new Path { Value = _freeShapeRenderer.GetPathData() }
        };
        return geometry;
    }

    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
    {
        // Saves holding any other geometry kind leave the shape unchanged, while a CustomGeometry
        // with blank path text is an error.
        if (saveInfo.Geometry is not CustomGeometry geometryInfo)
        {
            return;
        }

        var pathData = geometryInfo.Path?.Value;
        if (string.IsNullOrWhiteSpace(pathData))
        {
            throw new InvalidOperationException("Path of freeShape is empty.");
        }

        // Parsing drives the renderer's path commands, so afterwards the renderer holds the loaded
        // path.
        MiniLanguageParser.Visit(pathData, _freeShapeRenderer);
        BaseGeometry = _freeShapeRenderer.PathGeometry;
        IsClosed = _freeShapeRenderer.HasClosedSegments;

        // 对于曲线特别复杂的情况，仍让其工作可能会导致卡顿（比如有几万个点的涂鸦笔痕迹）
        // 因此，对于表示线段的 Shape 类型，我们规定以下条件：
        bool isGeometryReadableForEditing = _freeShapeRenderer.TotalPointCount <= 200
                                            && !HasMultipleSegments
                                            && _freeShapeRenderer.HasClosedSegments;

        // Besides the limit of 200 points, a single figure and a closed path, the conversion also
        // requires every segment to be a line, cubic or quadratic Bezier.
        if (isGeometryReadableForEditing && TryConvertPathDataToLegacyBezierInfos(
                out var keyPoints,
                out var bezierInfos))
        {
            IsEditSupport = true;
#pragma warning disable CS0618
            // The flag is cleared right after the assignment, so later KeyPoints changes rebuild
            // the path normally.
            _keyPointChangesByThis = true;
            LegacyBezierInfos = bezierInfos;
            KeyPoints = new PointCollection(keyPoints);
            _keyPointChangesByThis = false;
#pragma warning restore CS0618
        }
        else
        {
            // 不符合编辑的条件
            // 1. 曲线上有过多的点
            // 2. 是一条多段路径
            IsEditSupport = false;
#pragma warning disable CS0618
            // Empty key points and Bezier info mark the shape as driven only by its path.
            LegacyBezierInfos = new BezierInfos();
            KeyPoints = new PointCollection();
#pragma warning restore CS0618
        }

        if (!IsEditSupport)
        {
            // 没有编辑能力时（即不是一条简单的闭合贝塞尔曲线，不能够靠关键点来编辑），
            // 不好调整其大小，我们需要对其进行缩放。
            var oldSize = BaseGeometry.Bounds.Size;
            // The saved width and height may differ from the parsed path's bounds; the path is
            // then scaled to match them.
            var newSize = new Size(saveInfo.Width, saveInfo.Height);
            // Scaling is skipped for a path whose bounds are about zero and when both dimensions
            // already agree within 0.25.
            if (!Nearly.Equals(oldSize, new Size(), 1e-5) && !Nearly.Equals(oldSize, newSize, 0.25))
            {
                // 获取缩放因子
                var widthOld = oldSize.Width == 0 ? 1 : oldSize.Width;
                var heightOld = oldSize.Height == 0 ? 1 : oldSize.Height;
                var scaleX = newSize.Width / widthOld;
                var scaleY = newSize.Height / heightOld;
                // Scales about the origin, whereas RefreshSize scales about the centre of the old
                // bounds.
                var visitor = new GeometryScalingVisitorDecorator(_freeShapeRenderer, scaleX, scaleY, new Point(0, 0));

                // 如果缩放因子特别大，那么可能会导致没有办法渲染 1 像素的留痕。
                // 在此时将会出现卡顿问题。我们需要对其进行包装：
                if (scaleX > 100 || scaleY > 100)
                {
                    // Above a factor of 100 the path is parsed again with TooCloseThreshold at 0
                    // before scaling; the threshold is set back to null once scaling is done.
                    _freeShapeRenderer.TooCloseThreshold = 0;
                    MiniLanguageParser.Visit(pathData, _freeShapeRenderer);
                }

                // 进行缩放
                PathGeometryEnumerator.Visit(((PathGeometry)_freeShapeRenderer.PathGeometry.Clone()), visitor);

                // 恢复到缩放后的值
                _freeShapeRenderer.TooCloseThreshold = null;
            }

            // The size follows the path bounds, which LineShapeBase.SetSize clamps to a small
            // positive minimum.
            SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
            SetTextLocationInfo();
        }
    }

    /// <summary>
    /// 设置自由绘图的点集合。
    /// </summary>
    public override void RefreshKeyPoints()
    {
        // Shapes without key points have nothing to rebuild from, so their path is left as loaded.
        if (!IsEditSupport)
        {
            return;
        }

        RedrawGeometry();
    }

    /// <summary>
    /// 刷新形状大小。
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void RefreshSize(double width, double height)
    {
        // Scales the path about the centre of its old bounds; for example, bounds of 100 by 50
        // resized to 200 by 50 give factors 2 and 1 around (50, 25). Requests within 1e-5 of the
        // current size do nothing.
        var oldSize = BaseGeometry.Bounds.Size;
        var newSize = new Size(width, height);
        if (Nearly.Equals(oldSize, newSize, 1e-5))
        {
            return;
        }

        // A zero dimension counts as 1, so a flat stroke gets a factor equal to the requested
        // size.
        var widthOld = oldSize.Width == 0 ? 1 : oldSize.Width;
        var heightOld = oldSize.Height == 0 ? 1 : oldSize.Height;
        var widthMultiple = width / widthOld;
        var heightMultiple = height / heightOld;
        var visitor = new GeometryScalingVisitorDecorator(_freeShapeRenderer, widthMultiple, heightMultiple,
            new Point(widthOld / 2d, oldSize.Height / 2d));
        PathGeometryEnumerator.Visit(((PathGeometry)_freeShapeRenderer.PathGeometry.Clone()), visitor);

        // 凡是看到这个大小，就没有必要刷新关键点了（后者相当昂贵）
        SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
        SetTextLocationInfo();

        InvalidateVisual();
    }

    public override void RedrawGeometry()
    {
        // The first pass builds the path from the current key points so that its bounds can be
        // measured.
        ConvertLegacyBezierInfosToPathData(KeyPoints, LegacyBezierInfos);
        BaseGeometry = _freeShapeRenderer.PathGeometry;
        IsClosed = _freeShapeRenderer.HasClosedSegments;
        // CorrectGeometry may shift the key points; the second conversion then finds them
        // different from the cache and rebuilds the path from the shifted points. When nothing
        // moved, the cache matches and it returns at once.
        CorrectGeometry();

        ConvertLegacyBezierInfosToPathData(KeyPoints, LegacyBezierInfos);
        SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
        SetTextLocationInfo();

        InvalidateVisual();
    }

    /// <summary>
    /// 获取图形的 path 值。
    /// </summary>
    /// <returns></returns>
    public override string GetShapePath()
    {
        return _freeShapeRenderer.GetPathData();
    }

    private void CorrectGeometry()
    {
        // When the path bounds start 0.0001 or more from the origin, that location goes into
        // OffsetXy and is subtracted from every key point; for example, bounds at (10, 5) move key
        // point (12, 7) to (2, 2). Otherwise OffsetXy is reset to (0, 0).
        var point = BaseGeometry.Bounds.Location;
        OffsetXy = new Point();
        if (Math.Abs(point.X) >= 0.0001 || Math.Abs(point.Y) >= 0.0001)
        {
            OffsetXy = BaseGeometry.Bounds.Location;
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = new Point(KeyPoints[i].X - OffsetXy.X, KeyPoints[i].Y - OffsetXy.Y);
            }
        }
    }

    /// <summary>
    /// 设置图像对称。
    /// </summary>
    public override void SetSymmetry()
    {
        // Flips the mirror flag; editable shapes mirror their key points, while other shapes flip
        // the path horizontally (scale -1, 1) about the centre of its bounds.
        IsMirror = !IsMirror;
        if (IsEditSupport)
        {
            SetKeypointsSymmetry();
        }
        else
        {
            // 直接铺 PathData
            var bounds = _freeShapeRenderer.PathGeometry.Bounds.Size;
            var visitor = new GeometryScalingVisitorDecorator(_freeShapeRenderer, -1, 1, new Point(bounds.Width / 2d,
                bounds.Height / 2d));
            // Enumerates a clone while the decorator writes the mirrored path into the same
            // renderer.
            PathGeometryEnumerator.Visit(((PathGeometry)_freeShapeRenderer.PathGeometry.Clone()), visitor);
        }

        RedrawGeometry();
    }

    private void CachePoints(IList<Point> keyPoints)
    {
        // Replaces the whole cache with a copy of the given points.
        _lastPoints.Clear();
        foreach (var point in keyPoints)
        {
            _lastPoints.Add(point);
        }
    }

    /// <summary>
    /// Points match when the counts agree and each pair lies within 0.001 of each other.
    /// </summary>
    private bool AreKeyPointsEqualsToCache(IList<Point> keyPoints)
    {
        if (_lastPoints.Count != keyPoints.Count)
        {
            return false;
        }

        for (var i = 0; i < KeyPoints.Count; i++)
        {
            if (!Nearly.Equals(_lastPoints[i], keyPoints[i], 0.001))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Flattens each figure into key points: its start point, each line end, and every Bezier
    /// control and end point, recording in BezierIndexList the index of the point each Bezier
    /// starts from. Any other segment kind clears everything and returns false. For example, M(0,0)
    /// C(1,1)(2,2)(3,0) L(0,0) gives points (0,0), (1,1), (2,2), (3,0), (0,0) with a cubic at index
    /// 0.
    /// </summary>
    [Obsolete]
    private bool TryConvertPathDataToLegacyBezierInfos(
        out List<Point> keyPoints,
        out BezierInfos bezierInfos)
    {
        // 对于简单的线段，将 PathData 恢复到近似于之前值的范围
        keyPoints = new List<Point>();
        bezierInfos = new();
        foreach (PathFigure figure in _freeShapeRenderer.PathGeometry.Figures)
        {
            // Start point
            keyPoints.Add(figure.StartPoint);
            // Every figure records a start index of 0, whatever its position among the figures.
            bezierInfos.StartIndex.Add(0);
            foreach (var segment in figure.Segments)
            {
                switch (segment)
                {
                    case LineSegment lineSegment:
                        keyPoints.Add(lineSegment.Point);
                        break;
                    case BezierSegment bezierSegment:
                        bezierInfos.BezierIndexList.Add(keyPoints.Count - 1);
                        bezierInfos.BezierTypes.Add(BezierType.Cubic);
                        keyPoints.Add(bezierSegment.Point1);
                        keyPoints.Add(bezierSegment.Point2);
                        keyPoints.Add(bezierSegment.Point3);
                        break;
                    case QuadraticBezierSegment quadraticBezierSegment:
                        bezierInfos.BezierIndexList.Add(keyPoints.Count - 1);
                        bezierInfos.BezierTypes.Add(BezierType.Quadratic);
                        keyPoints.Add(quadraticBezierSegment.Point1);
                        keyPoints.Add(quadraticBezierSegment.Point2);
                        break;
                    default:
                        keyPoints.Clear();

                        bezierInfos.BezierIndexList.Clear();
                        bezierInfos.BezierTypes.Clear();
                        bezierInfos.ControlIndex.Clear();
                        bezierInfos.StartIndex.Clear();
                        return false;
                }
            }
        }

        // 如果闭合，那么我们就删除最后一个点。
        // 算法约定：isClosed == false 时，没有最后一个点。
        if (keyPoints.Count > 1)
        {
            // A final point equal to the first, as in the example above, is dropped and leaves
            // four points; the closing edge is then drawn by Z.
            if (keyPoints[0].Equals(keyPoints[^1]))
            {
                keyPoints.RemoveAt(keyPoints.Count - 1);
            }
        }

        return true;
    }

    /// <summary>
    /// Rebuilds the path from key points: M to the first point, then, for each index, L to the next
    /// point or, when BezierIndexList holds that index, Q over the next two or C over the next
    /// three, skipping the points used. An end index past the list wraps to point 0: for M(0,0)
    /// C(a)(b)(0,0), the dropped end leaves three points and C ends at index 0.
    /// </summary>
    private void ConvertLegacyBezierInfosToPathData(IList<Point> keyPoints,
        BezierInfos bezierInfos)
    {
        // While loading assigns KeyPoints, the points are only recorded, so the parsed path stays
        // as it is.
        if (_keyPointChangesByThis)
        {
            CachePoints(keyPoints);
            return;
        }

        if (AreKeyPointsEqualsToCache(keyPoints))
        {
            return;
        }

        CachePoints(keyPoints);
        _freeShapeRenderer.Start();
        // With fewer than two points, the renderer is started and completed with no commands.
        if (keyPoints.Count > 1)
        {
            _freeShapeRenderer.M((keyPoints[0]));
            for (var i = 0; i < (keyPoints.Count - 1); i++)
            {
                if (bezierInfos.BezierIndexList.Contains(i))
                {
                    var indexBezier = bezierInfos.BezierIndexList.IndexOf(i);
                    if (bezierInfos.BezierTypes[indexBezier] == BezierType.Quadratic)
                    {
                        var q1 = (i + 2) >= keyPoints.Count ? 0 : i + 2;
                        _freeShapeRenderer.Q(
                            (keyPoints[i + 1]),
                            (keyPoints[q1]));
                        i += 1;
                    }
                    else
                    {
                        var c1 = (i + 3) >= keyPoints.Count ? 0 : i + 3;
                        _freeShapeRenderer.C(
                            (keyPoints[i + 1]),
                            (keyPoints[i + 2]),
                            (keyPoints[c1]));
                        i += 2;
                    }
                }
                else
                {
                    _freeShapeRenderer.L((keyPoints[i + 1]));
                }
            }

            if (IsClosed)
            {
                _freeShapeRenderer.Z();
            }
        }

        _freeShapeRenderer.Complete();
    }
}
