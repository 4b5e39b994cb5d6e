/*
 * Draws a freehand Bézier line with optional arrowheads at either end. RefreshKeyPoints is the
 * entry point. It shifts the key points so their smallest X and Y are zero, computes arrowhead
 * wing points from a sample near each end of the curve, and then calls RedrawGeometry.
 * RedrawGeometry builds the curve from KeyPoints and BezierInfos through GeometryHelper. If the
 * curve's bounds do not start at the origin, it moves the curve there and records the shift in
 * OffsetXy, so the arrowheads stored in pre-shift coordinates move by the same amount. OnRender
 * paints the curve through the base class and then the arrows on top with the line's own pen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Path = Sytazo.Storage.Standard.Path;

namespace Sytazo.Paint.Shapes
{
    public class FreeLineShape : ShapeBase
    {
        private readonly Dictionary<Point, List<Point>> _arrowPointsDictionary = new Dictionary<Point, List<Point>>();  // 记录箭头终点与另两个点的关系
        /// <summary>
        /// Holds one open V-shaped figure per arrowhead; it is rebuilt on every successful
        /// RedrawGeometry and is null until the first one.
        /// </summary>
        private StreamGeometry _arrowGeometry;

        public BezierInfos BezierInfos { get; set; }

        public FreeLineShape()
        {
            BezierInfos = new BezierInfos();
            Stroke = (Brush)(ShapeReferenceInfo.Stroke ?? FreeShapeInfo.FreeStroke);
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 1;
            IsClosed = false;
            // Hover dims the line to 60% of its opacity at entry; that value is kept in
            // _curOpacity so MouseLeave can restore it.
            MouseEnter += (s, e) => { _curOpacity = Opacity; Opacity = 0.6 * _curOpacity; };
            MouseLeave += (s, e) => Opacity = _curOpacity;
            IsContainArrow = true;
            IsContainText = false;
        }

        /// <summary>
        /// Opacity captured on MouseEnter; it is only meaningful between an enter and the following
        /// leave.
        /// </summary>
        double _curOpacity;

        public override void RedrawGeometry()
        {
            // If the helper yields no geometry, the previous BaseGeometry, arrows and size all
            // stay as they were.
            var createGeometry = CreateFreeLineGeometry();
            if (createGeometry == null) return;
            BaseGeometry = createGeometry;
            _arrowGeometry = new StreamGeometry();
            var arrowGeomertyContext = _arrowGeometry.Open();
            foreach (var keyValuePair in _arrowPointsDictionary)
            {
                if (keyValuePair.Value == null) continue;
                var middle = keyValuePair.Key;
                var left = keyValuePair.Value[0];
                var right = keyValuePair.Value[1];                
                // The dictionary keys and wing points were computed before CreateFreeLineGeometry
                // moved the key points, so each is shifted by OffsetXy to land on the shifted
                // curve. The last LineTo ends the figure without closing it, which gives an open
                // V.
                arrowGeomertyContext.BeginFigure(new Point(left.X - OffsetXy.X, left.Y - OffsetXy.Y), false, false);
                arrowGeomertyContext.LineTo(new Point(middle.X -OffsetXy.X, middle.Y-OffsetXy.Y), true, false);
                arrowGeomertyContext.LineTo(new Point(right.X - OffsetXy.X, right.Y - OffsetXy.Y), true, true);
            }
            arrowGeomertyContext.Close();
            // Size follows the curve's bounds, not the key points, because Bézier control points
            // can lie outside the drawn curve.
            SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
            InvalidateVisual();
        }

        private Geometry CreateFreeLineGeometry()
        {
            // GeometryHelper turns the key points into straight and Bézier segments as described
            // by BezierInfos. OffsetXy is reset so that a geometry already at the origin leaves
            // the points untouched.
            var g = GeometryHelper.GetBezierGeometry(KeyPoints.ToList(), BezierInfos,false);
            OffsetXy = new Point(0,0);
            if (!IsCorrectGeometry(g))
            {
                // Example: bounds starting at (3, -2) give OffsetXy (3, -2). The geometry gets a
                // translate of (-3, 2), and every key point is moved by the same amount, so later
                // redraws start from origin-aligned points.
                OffsetXy = new Point(g.Bounds.X, g.Bounds.Y);
                g.Transform = new TranslateTransform(-g.Bounds.X, -g.Bounds.Y);
                for(var i=0;i<KeyPoints.Count;++i)
                    KeyPoints[i] = new Point(KeyPoints[i].X - OffsetXy.X, KeyPoints[i].Y - OffsetXy.Y);
            }
            return g;
        }

        private bool IsCorrectGeometry(Geometry geometry)
        {
            // Bounds within 0.0001 of the origin count as aligned, so rounding noise does not
            // trigger a shift.
            return Math.Abs(geometry.Bounds.X) < 0.0001 && Math.Abs(geometry.Bounds.Y) < 0.0001;
        }

        public override void RefreshKeyPoints()
        {
            // Old arrowheads are discarded first because their keys are end points that
            // SetPointsInfo is about to move.
            _arrowPointsDictionary.Clear();
            SetPointsInfo();  // 设置新的点坐标
            var startPoint = KeyPoints.First();
            var endPoint = KeyPoints.Last();
            if (EndArrow == ArrowType.Arrow)
            {
                Point p1, p2;
                // The arrow direction comes from a point sampled at t = 0.95 on the final curve
                // segment, or from the second-to-last key point for a straight end. This makes the
                // head follow the curve's tangent rather than the chord from the start.
                var arrowEndPoint = GetEndArrowPoint();
                GetArrowPoints(arrowEndPoint,endPoint , out p1, out p2);
                _arrowPointsDictionary.Add(endPoint, new List<Point> { p1, p2 });
            }
            if (StartArrow == ArrowType.Arrow)
            {
                Point p1, p2;
                var arrowStartPoint = GetStartArrowPoint();
                GetArrowPoints(arrowStartPoint, startPoint, out p1, out p2);
                // The indexer is used here so that, when start and end coincide, the start arrow
                // replaces the end entry instead of Add throwing on a duplicate key.
                _arrowPointsDictionary[startPoint] = new List<Point> { p1, p2 };
            }
            RedrawGeometry();
        }

        private Point GetStartArrowPoint()
        {
            // Defaults to the second key point. When the first segment is a Bézier (index 0 in
            // BezierIndexList), the point at t = 0.05 along it is used instead, taking three or
            // four key points according to the first BezierType.
            var startPoint = KeyPoints[1];
            if (BezierInfos.BezierIndexList.Contains(0))
                startPoint = BezierInfos.BezierTypes.First() == BezierType.QuadraticBezier
                    ? GeometryHelper.GetQuadraticBezierPoint(KeyPoints[0], KeyPoints[1], KeyPoints[2], 0.05)
                    : GeometryHelper.GetCubicBezierPoint(KeyPoints[0], KeyPoints[1], KeyPoints[2], KeyPoints[3],
                        0.05);
            return startPoint;
        }

        private Point GetEndArrowPoint()
        {
            // Checks first for a quadratic segment starting three points from the end, then for a
            // cubic one starting four from the end; otherwise the second-to-last key point is
            // used. Each curve case samples at t = 0.95.
            var endPoint = KeyPoints[KeyPoints.Count - 2];
            if (BezierInfos.BezierIndexList.Contains(KeyPoints.Count - 3))
                endPoint = GeometryHelper.GetQuadraticBezierPoint(KeyPoints[KeyPoints.Count - 3],
                    KeyPoints[KeyPoints.Count - 2], KeyPoints[KeyPoints.Count - 1], 0.95);
            else if (BezierInfos.BezierIndexList.Contains(KeyPoints.Count - 4))
                endPoint = GeometryHelper.GetCubicBezierPoint(KeyPoints[KeyPoints.Count - 4],
                    KeyPoints[KeyPoints.Count - 3],
                    KeyPoints[KeyPoints.Count - 2], KeyPoints[KeyPoints.Count - 1], 0.95);
            return endPoint;
        }

        /// <summary>
        /// 获取线条起始或结尾控制点和临近控制点的向量，用来判断两条线条是否平行而进行连接
        /// </summary>
        /// <param name="startVector">开始向量</param>
        /// <param name="endVector">结尾向量</param>
        public void GetVectorOfLine(out Vector startVector, out Vector endVector)
        {
            // Both vectors point outward from the line, from the nearby sample point to the end
            // point; for example, a start at (0, 0) with a sample at (4, 3) gives (-4, -3).
            var startPoint = GetStartArrowPoint();
            startVector = KeyPoints[0] - startPoint;
            var endPoint = GetEndArrowPoint();
            endVector =  KeyPoints.Last() - endPoint;
        }

        /// <summary>
        /// 重新设置关键点的位置信息，保证Size与Left或Top无关
        /// </summary>
        private void SetPointsInfo()
        {
            // 重新计算坐标
            double minWidth = double.MaxValue,
                minHeight = double.MaxValue,
                maxWidth = double.MinValue,
                maxHeight = double.MinValue;
            // Finds the bounding box of the raw key points; for example, points (10, 20) and (40,
            // 5) give a minimum of (10, 5).
            foreach (var keyPoint in KeyPoints)
            {
                if (maxWidth < keyPoint.X) maxWidth = keyPoint.X;
                if (minWidth > keyPoint.X) minWidth = keyPoint.X;
                if (maxHeight < keyPoint.Y) maxHeight = keyPoint.Y;
                if (minHeight > keyPoint.Y) minHeight = keyPoint.Y;
            }

            // Continuing the example, the points become (0, 15) and (30, 0), and the size below is
            // 30 by 15.
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                var keyPoint = KeyPoints[i];
                KeyPoints[i] = new Point(keyPoint.X - minWidth, keyPoint.Y - minHeight);
            }

            // This size is provisional; RedrawGeometry later replaces it with the curve's own
            // bounds.
            SetSize(maxWidth - minWidth, maxHeight - minHeight);
        }

        /// <summary>
        /// With only two key points, a fully transparent 15-unit-wide pen is stroked along the
        /// geometry, widening the band that accepts mouse hits around a thin line.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 当点击两个点之后可以选中线条，并拖动线条
            if (KeyPoints.Count == 2)
                drawingContext.DrawGeometry(Fill, new Pen(new SolidColorBrush(Colors.Transparent), 15), BaseGeometry);
            base.OnRender(drawingContext);
            // Arrowheads are stroked with the line's brush and thickness; Fill is passed too, but
            // their figures are open.
            if (_arrowGeometry != null)
                drawingContext.DrawGeometry(Fill, new Pen(Stroke, StrokeThickness), _arrowGeometry);
        }

        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // The curve is saved as its path data, and SetGeometrySaveInfo parses that same data
            // back into key points and BezierInfos.
            var geometry = new CustomGeometry
            {
                GeometryType = ShapeType.ToString(),
                Path = (Path)BaseGeometry
            };

            return geometry;
        }

        public override List<int> GetControlPoints()
        {
            return BezierInfos.ControlIndex;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }

            // Treats the saved geometry as a CustomGeometry. BezierInfos and KeyPoints are both
            // replaced from the parsed path, and nothing is redrawn here.
            var bezierInfos = (Storage.Standard.CustomGeometry)saveInfo.Geometry;
            BezierInfos infos;
            var list = GeometryHelper.GetKeyPointsFromData(bezierInfos.Path.Value, out infos);
            BezierInfos = infos;
            KeyPoints = new PointCollection(list);
        }

        public override void SetControlPoints(IList<int> points)
        {
            if (points == null)
            {
                return;
            }

            // ToList makes a copy, so later changes to the caller's list do not reach
            // ControlIndex.
            BezierInfos.ControlIndex = points.ToList();
        }

        public override void SetSymmetry()
        {
            // Each call flips IsMirror; redrawing is skipped when there are no key points.
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            if (KeyPoints.Count > 0) RedrawGeometry();
        }
    }
}
