/*
 * Draws an open free-form line of straight and Bezier segments through KeyPoints, with optional
 * arrowheads at either end. RefreshKeyPoints first computes arrow wing points from the current key
 * points. RedrawGeometry then builds the curve, moves it and the key points so its bounds start at
 * the origin, and draws the arrows shifted by that same offset. BezierInfos records at which key
 * point each curve segment starts and whether it is quadratic or cubic. Arrow direction comes from
 * a point near each end of the line. Saving stores the whole path, and loading parses key points
 * and BezierInfos back from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 曲线
    /// </summary>
    public class FreeLineShape : LineShapeBase
    {

        /// <summary>
        /// Each read builds a new list. Together with DefaultBezierInfos it forms a quadratic over
        /// points 0 to 2, a cubic over 2 to 5 and a quadratic over 5 to 7.
        /// </summary>
        public static List<Point> DefaultBezierLinePoints => new()
        {
            new Point(0.0, 154.8),
            new Point(120.5, 130.2),
            new Point(145.2, 94.1),
            new Point(165.4, 66.0),
            new Point(11.4, 95.9),
            new Point(7.92, 52.8),
            new Point(6.16, 15.0),
            new Point(120.5, 0.0),
        };

        /// <summary>
        /// Start indices pair with BezierTypes by position; a fresh object is returned on each
        /// read.
        /// </summary>
        public static BezierInfos DefaultBezierInfos => new()
        {
            BezierIndexList = new List<int>(){0, 2, 5},
            BezierTypes = new List<BezierType>(){BezierType.Quadratic, BezierType.Cubic,BezierType.Quadratic}
        };

        /// <summary>
        /// 点索引,key中是箭头所在点，value是两段箭头的坐标
        /// </summary>
        private readonly Dictionary<Point, List<Point>> _arrowPointsDictionary = new Dictionary<Point, List<Point>>();

        /// <summary>
        /// Open arrowhead strokes, kept apart from BaseGeometry so OnRender can draw them with
        /// ArrowPen.
        /// </summary>
        private StreamGeometry _arrowGeometry;

        private BezierInfos _bezierInfos;
        public BezierInfos BezierInfos { get => _bezierInfos; set => _bezierInfos = value; }

        public FreeLineShape()
        {
            BezierInfos = new BezierInfos();
            Stroke = ShapeReferenceInfo.Stroke ?? FreeShapeInfo.FreeStroke;
            // A reference thickness of 0.001 or less counts as unset and falls back to 2.
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001
                ? ShapeReferenceInfo.StrokeThickness
                : 2;
            // ArrowPen takes the stroke and thickness as they are at construction.
            ArrowPen = new Pen(Stroke, StrokeThickness);
            IsClosed = false;
            // Hover dims the line to 60% of its current opacity, and leaving restores it.
            MouseEnter += (s, e) => Opacity = 0.6 * ShapeCurrentOpacity;
            MouseLeave += (s, e) => Opacity = ShapeCurrentOpacity;
            IsContainArrow = true;
            IsContainText = false;
        }

        public override void RedrawGeometry()
        {
            var geometry = CreateFreeLineGeometry();
            if (geometry == null) return;
            BaseGeometry = geometry;
            _arrowGeometry = new StreamGeometry();
            // Each arrow is an unfilled open polyline from one wing through the tip to the other.
            // It is shifted by OffsetXy because the wing points were computed before
            // CreateFreeLineGeometry moved the key points.
            var ctx = _arrowGeometry.Open();
            foreach (var keyValuePair in _arrowPointsDictionary)
            {
                if (keyValuePair.Value == null) continue;
                var point = keyValuePair.Key;
                var point1 = keyValuePair.Value[0];
                var point2 = keyValuePair.Value[1];
                ctx.BeginFigure(new Point(point1.X - OffsetXy.X, point1.Y - OffsetXy.Y), false, false);
                ctx.LineTo(new Point(point.X - OffsetXy.X, point.Y - OffsetXy.Y), true, false);
                ctx.LineTo(new Point(point2.X - OffsetXy.X, point2.Y - OffsetXy.Y), true, true);
            }

            // Close finishes the stream; it is called explicitly because the context is not in a
            // using block.
            ctx.Close();
            SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
            InvalidateVisual();
        }

        public override string GetShapePath()
        {
            // Invariant culture keeps '.' as the decimal separator whatever the user's locale.
            return BaseGeometry.ToString(CultureInfo.InvariantCulture);
        }


        private System.Windows.Media.Geometry CreateFreeLineGeometry()
        {
            var bezierGeometry = GeometryHelper.GetBezierGeometry(KeyPoints.ToList(), BezierInfos, false, true);
            // OffsetXy is reset on every call, so it holds only the shift made by this call.
            OffsetXy = new Point();
            if (!IsCorrectGeometry(bezierGeometry))
            {
                // Example: bounds at (10,20) translate the curve by (-10,-20) and move every key
                // point by the same amount, so the key points keep matching the drawn curve.
                OffsetXy = new Point(bezierGeometry.Bounds.X, bezierGeometry.Bounds.Y);//记录的偏移量用于箭头位置
                bezierGeometry.Transform = new TranslateTransform(-bezierGeometry.Bounds.X, -bezierGeometry.Bounds.Y);
                for (var i = 0; i < KeyPoints.Count; i++)
                {
                    KeyPoints[i] = new Point(KeyPoints[i].X - OffsetXy.X, KeyPoints[i].Y - OffsetXy.Y);
                }
            }
            return bezierGeometry;
        }

        private static bool IsCorrectGeometry(System.Windows.Media.Geometry geometry)
        {
            // The 0.0001 tolerance treats tiny floating-point drift as already being at the
            // origin.
            return Math.Abs(geometry.Bounds.X) < 0.0001 && Math.Abs(geometry.Bounds.Y) < 0.0001;
        }

        public override void RefreshKeyPoints()
        {
            // Cleared first, so an arrow type that has been switched off drops its old wings.
            _arrowPointsDictionary.Clear();

            //起始点箭头点
            var startPoint = KeyPoints.First();
            //终点箭头点
            var endPoint = KeyPoints.Last();


            if (EndArrow == ArrowType.Arrow)
            {
                Point p1 = new Point();
                Point p2 = new Point();
                var endArrowPoint = GetEndArrowPoint();
                GetArrowPoints(endArrowPoint, endPoint, ref p1, ref p2);
                _arrowPointsDictionary.Add(endPoint, new List<Point>() { p1, p2 });
            }

            if (StartArrow == ArrowType.Arrow)
            {
                Point p1 = new Point();
                Point p2 = new Point();
                var startArrowPoint = GetStartArrowPoint();
                GetArrowPoints(startArrowPoint, startPoint, ref p1, ref p2);
                // Unlike Add, the indexer lets a start point equal to the end point replace the
                // end entry instead of throwing.
                _arrowPointsDictionary[startPoint] = new List<Point>() { p1, p2 };
            }
            RedrawGeometry();

        }

        /// <summary>
        /// Returns the point the start arrow points away from. For a straight first segment this is
        /// the second key point; when a curve starts at index 0 it is the point at t = 0.05 on it,
        /// using the first Bezier type.
        /// </summary>
        private Point GetStartArrowPoint()
        {
            //直线起始点
            var startArrowPoint = KeyPoints[1];
            // 曲线起始点，0.05处点用于箭头定位
            if (BezierInfos.BezierIndexList.Contains(0))
            {
                startArrowPoint = BezierInfos.BezierTypes.First() == BezierType.Quadratic
                    ? GeometryHelper.GetQuadraticBezierPoint(KeyPoints[0], KeyPoints[1], KeyPoints[2], 0.05)
                    : GeometryHelper.GetCubicBezierPoint(KeyPoints[0], KeyPoints[1], KeyPoints[2], KeyPoints[3], 0.05);
            }
            return startArrowPoint;
        }

        /// <summary>
        /// Mirrors the start case for the end: the second-to-last key point, or t = 0.95 on a curve
        /// ending at the last point. Quadratic is checked first at Count - 3, then cubic at Count -
        /// 4. With the 8 default points index 5 matches, so the quadratic over points 5, 6 and 7 is
        /// used.
        /// </summary>
        private Point GetEndArrowPoint()
        {
            //直线末尾点
            var endArrowPoint = KeyPoints[^2];
            //曲线末尾点，0.95点用于箭头定位
            if (BezierInfos.BezierIndexList.Contains(KeyPoints.Count - 3))
            {
                endArrowPoint = GeometryHelper.GetQuadraticBezierPoint(
                    KeyPoints[KeyPoints.Count - 3],
                    KeyPoints[KeyPoints.Count - 2], 
                    KeyPoints[KeyPoints.Count - 1], 0.95);
            }
            else if (BezierInfos.BezierIndexList.Contains(KeyPoints.Count - 4))
            {
                endArrowPoint = GeometryHelper.GetCubicBezierPoint(
                    KeyPoints[KeyPoints.Count - 4],
                    KeyPoints[KeyPoints.Count - 3], 
                    KeyPoints[KeyPoints.Count - 2],
                    KeyPoints[KeyPoints.Count - 1], 0.95);
            }
            return endArrowPoint;
        }

        /// <summary>
        /// Both vectors point from the sample near each end out to the endpoint, giving the
        /// direction in which the line leaves at each end.
        /// </summary>
        public void GetVectorOfLine(out Vector startVector, out Vector endVector)
        {
            var p1 = GetStartArrowPoint();
            startVector = KeyPoints[0] - p1;

            var p2 = GetEndArrowPoint();
            endVector = KeyPoints.Last() - p2;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A two-point line is also drawn with EnhancePen before the base rendering.
            if (KeyPoints.Count == 2)
                drawingContext.DrawGeometry(Fill, EnhancePen, BaseGeometry);
            base.OnRender(drawingContext);
            if (_arrowGeometry is null) return;
            RefreshArrowPen(ArrowPen);
            drawingContext.DrawGeometry(Fill, ArrowPen, _arrowGeometry);
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // The whole path is saved as it is; key points and Bezier info are rebuilt from it on
            // load.
            var geometry = new CustomGeometry
            {
                GeometryType = ShapeType.ToString(),
                Path = BaseGeometry
            };
            return geometry;
        }

        [Obsolete]
        public override List<int> GetControlPoints()
        {
            return BezierInfos.ControlIndex;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null) return;

            // Parsing yields both the key points and BezierInfos; nothing is redrawn or refreshed
            // here.
            var points = GeometryHelper.GetKeyPointsFromData(((CustomGeometry)saveInfo.Geometry).Path.Value, out var info);

            BezierInfos = info;

            KeyPoints = new PointCollection(points);
        }

        [Obsolete]
        public override void SetControlPoints(IList<int> points)
        {
            if (points == null) return;
            BezierInfos.ControlIndex = points.ToList();
        }

        public override void SetSymmetry()
        {
            // Flips only the flag and the key points; unlike the other shapes here, no redraw
            // follows in this method.
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
        }

        public override System.Windows.Media.Geometry GetRenderGeometry()
        {
            // Groups the line with the arrow strokes, when they exist, so callers get both as one
            // geometry.
            var geometryGroup = new GeometryGroup();
            geometryGroup.Children.Add(BaseGeometry);
            if (_arrowGeometry is not null)
                geometryGroup.Children.Add(_arrowGeometry);
            return geometryGroup;
        }
    }
}
