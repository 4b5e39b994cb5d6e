/*
 * Draws a straight line between its first and last key points, with optional arrowheads at either
 * end. RefreshKeyPoints shifts the points so their smallest X and Y are zero and sets the size. It
 * then computes arrowhead wing points along the line's direction, updates the text location, and
 * calls RedrawGeometry to build the line and arrow figures. The end points are saved as fractions
 * of the shape's size and restored by multiplying by the current size. Hover dims the line, and
 * the ShapeOpacity override keeps the value MouseLeave restores in step with outside opacity
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Paint.Helpers;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Shapes
{
    class LineShape : ShapeBase
    {
        private readonly Dictionary<Point, List<Point>> _arrowPointsDictionary = new Dictionary<Point, List<Point>>();  // 记录箭头终点与另两个点的关系
        private StreamGeometry _arrowGeometry;
        /// <summary>
        /// The opacity to return to after hover; it is set by ShapeOpacity and MouseEnter and read
        /// by MouseLeave.
        /// </summary>
        private double _currentOpacity;

        /// <summary>
        /// 重写以调整线条在显示隐藏或者节点折叠时的表现效果
        /// </summary>
        public override double ShapeOpacity
        {
            get => _currentOpacity;
            set
            {
                // Storing the value here as well as in Opacity means a later MouseLeave restores
                // this value rather than one captured before it was set.
                _currentOpacity = value;
                Opacity = value;
            }
        }

        public LineShape()
        {
            _currentOpacity = Opacity;
            Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke;
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2;
            KeyPoints = new PointCollection { new Point(0, 0), new Point(300, 0) };
            IsClosed = false;
            MouseEnter += LineShape_MouseEnter;
            MouseLeave += (s, e) => Opacity = _currentOpacity;
            IsContainArrow = true;
            IsContainText = false;
        }

        private void LineShape_MouseEnter(object sender, MouseEventArgs e)
        {
            // The opacity before dimming is saved first so that leaving restores it; for example,
            // 1.0 dims to 0.6 and comes back to 1.0.
            _currentOpacity = Opacity;
            Opacity = 0.6 * Opacity;
        }

        public sealed override void RedrawGeometry()
        {
            // Only the first and last key points are used; any points between them do not affect
            // the drawn line.
            var lineGeometry = new StreamGeometry();
            var context1 = lineGeometry.Open();
            context1.BeginFigure(KeyPoints.First(), false, false);
            context1.LineTo(KeyPoints.Last(), true, true);
            context1.Close();
            BaseGeometry = lineGeometry;
            _arrowGeometry = new StreamGeometry();
            var context2 = _arrowGeometry.Open();
            foreach (var keyValuePair in _arrowPointsDictionary)
            {
                if (keyValuePair.Value == null) continue;
                var middle = keyValuePair.Key;
                var left = keyValuePair.Value[0];
                var right = keyValuePair.Value[1];
                // Each arrowhead is an open V from one wing through the tip to the other wing. No
                // offset is needed because the key points were normalized before the wings were
                // computed.
                context2.BeginFigure(left, false, false);
                context2.LineTo(middle, true, false);
                context2.LineTo(right, true, true);
            }
            context2.Close();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The transparent 15-unit pen is stroked beneath the visible line so the mouse can hit
            // a thin line over a wider band.
            drawingContext.DrawGeometry(Fill, new Pen(new SolidColorBrush(Colors.Transparent), 15), BaseGeometry);
            base.OnRender(drawingContext);

            if (_arrowGeometry != null)
                drawingContext.DrawGeometry(Fill, new Pen(Stroke, StrokeThickness), _arrowGeometry);
        }

        public sealed override void RefreshKeyPoints()
        {
            _arrowPointsDictionary.Clear();

            SetPointsInfo();  // 设置新的点坐标
            var startPoint = KeyPoints.First();
            var endPoint = KeyPoints.Last();
            if (EndArrow == ArrowType.Arrow)
            {
                Point p1, p2;
                // Passing start then end makes the end arrowhead point along the line away from
                // the start; the start arrowhead below uses the reverse order.
                GetArrowPoints(startPoint, endPoint, out p1, out p2);
                _arrowPointsDictionary.Add(endPoint, new List<Point> { p1, p2 });
            }
            if (StartArrow == ArrowType.Arrow)
            {
                Point p1, p2;
                GetArrowPoints(endPoint, startPoint, out p1, out p2);
                // The indexer lets a start arrow on a zero-length line replace the end entry
                // rather than throw on the duplicate key.
                _arrowPointsDictionary[startPoint] = new List<Point> { p1, p2 };
            }
            // The text location is refreshed after SetPointsInfo because that call changes Size.
            SetTextLocationInfo();
            RedrawGeometry();
        }

        /// <summary>
        /// 重新设置关键点的位置信息，保证Size与Left或Top无关
        /// </summary>
        private void SetPointsInfo()
        {
            // 重新计算坐标
            double minWidth = Double.MaxValue,
                   minHeight = Double.MaxValue,
                   maxWidth = Double.MinValue,
                   maxHeight = Double.MinValue;
            // Example: points (50, 80) and (350, 20) have a minimum of (50, 20) and become (0, 60)
            // and (300, 0), with a size of 300 by 60.
            foreach (Point keyPoint in KeyPoints)
            {
                if (maxWidth < keyPoint.X) maxWidth = keyPoint.X;
                if (minWidth > keyPoint.X) minWidth = keyPoint.X;
                if (maxHeight < keyPoint.Y) maxHeight = keyPoint.Y;
                if (minHeight > keyPoint.Y) minHeight = keyPoint.Y;
            }

            for (int i = 0; i < KeyPoints.Count; i++)
            {
                Point keyPoint = KeyPoints[i];
                KeyPoints[i] = new Point(keyPoint.X - minWidth, keyPoint.Y - minHeight);
            }

            SetSize(maxWidth - minWidth, maxHeight - minHeight);
        }

        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry()
            {
                GeometryType = ShapeType.ToString()
            };
            // Each end point is stored as a fraction of the size, with 0 on a zero-size axis. The
            // default horizontal line therefore saves (0, 0) and (1, 0), because its height is 0.
            geometry.Adjusts = new List<AdjustSaveInfo>
            {
                new AdjustSaveInfo {Id = "0", ScaleX = Size.Width > 0 ? KeyPoints[0].X / Size.Width : 0, ScaleY = Size.Height > 0 ? KeyPoints[0].Y / Size.Height : 0},
                new AdjustSaveInfo {Id = "1", ScaleX = Size.Width > 0 ? KeyPoints[1].X / Size.Width : 0, ScaleY = Size.Height > 0 ? KeyPoints[1].Y / Size.Height : 0}
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }

            var adjustSaveInfos = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjustSaveInfos == null)
            {
                return;
            }

            // Fractions are scaled by the current Size, so Size must already hold the saved value.
            // This needs at least two adjusts and two key points, and a saved 0 on a zero-height
            // axis comes back as 0.
            KeyPoints[0] = new Point(adjustSaveInfos[0].ScaleX * Size.Width, adjustSaveInfos[0].ScaleY * Size.Height);
            KeyPoints[1] = new Point(adjustSaveInfos[1].ScaleX * Size.Width, adjustSaveInfos[1].ScaleY * Size.Height);
        }

        public override Rect GetRenderBounds()
        {
            if (_arrowGeometry == null)
                return base.GetRenderBounds();

            // The arrow wings can stick out past the line's own bounds, so the render bounds are
            // the union of both rectangles.
            var arrowBounds = _arrowGeometry.Bounds;
            var baseBounds = BaseGeometry.Bounds;

            var left = Math.Min(arrowBounds.Left, baseBounds.Left);
            var top = Math.Min(arrowBounds.Top, baseBounds.Top);
            var bottom = Math.Max(arrowBounds.Bottom, baseBounds.Bottom);
            var right = Math.Max(arrowBounds.Right, baseBounds.Right);
            return new Rect(new Point(left, top), new System.Windows.Size(right - left, bottom - top));
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            // RefreshKeyPoints renormalizes the mirrored points and rebuilds the arrowheads so
            // they match them.
            RefreshKeyPoints();
            InvalidateVisual();
        }
    }
}
