/*
 * Draws a rounded rectangle from four corner key points, optionally joined with a triangular
 * speech-bubble tail. The corner radius is _cornerScale times the base's MinValue, and the tail
 * tip sits at fractions _scaleX and _scaleY of the size. Both are set by dragging control point 0
 * or 1 through DrawPreviewGeometry, saved as adjust entries with Ids "0" and "1", and read back by
 * SetGeometrySaveInfo. RedrawGeometry turns the corners into alternating straight-edge and arc end
 * points and, for bubbles, unions in the tail triangle.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Helpers;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Path = System.Windows.Shapes.Path;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Shapes
{
    class RoundRectangleShape : ShapeBase
    {
        private const string CornerScaleId = "0";
        private const string BubbleTailId = "1";
        /// <summary>
        /// Corner radius as a fraction of MinValue; dragging keeps it within 0 to 0.5.
        /// </summary>
        private double _cornerScale = 1.0 / 6;
        private bool _isHorizon = true;
        /// <summary>
        /// Tail tip as fractions of width and height; a Y fraction of 1.2 places it below the
        /// bottom edge.
        /// </summary>
        private double _scaleX = 1.0 / 3;
        private double _scaleY = 1.2;
        private bool _isBubble;

        public bool IsBubble
        {
            get { return _isBubble; }
            set
            {
                _isBubble = value;
                // Setting IsBubble also resets the corners to a 200 by 100 box, replacing any
                // previous key points.
                KeyPoints = new PointCollection { new Point(0, 0), new Point(200, 0), new Point(200, 100), new Point(0, 100) };
            }
        }

        public RoundRectangleShape()
        {
            // Size and the corner points both start at 150 by 150, so they agree before the first
            // refresh.
            Size = new System.Windows.Size(150, 150);
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(150, 0),
                new Point(150, 150),
                new Point(0, 150)
            };
        }

        public override void RedrawGeometry()
        {
            var cornerwidth = MinValue * _cornerScale;
            var points = GetRoundPoints(cornerwidth);  // 重新获取计算后的图形元素
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // Points alternate: each odd index ends a straight edge, and the following even
                // index ends the quarter arc around the next corner. The last arc wraps back to
                // points[0].
                context.BeginFigure(points[0], true, true);
                for (var index = 1; index < points.Count; index += 2)
                {
                    context.LineTo(points[index], true, true);
                    var endPoint = index + 1 < points.Count ? points[index + 1] : points[0];
                    // A 90° clockwise arc with radius cornerwidth; a radius of 0 gives square
                    // corners.
                    context.ArcTo(endPoint, new Size(cornerwidth, cornerwidth), 90, false, SweepDirection.Clockwise, true, true);
                }
                context.Close();
            }
            if (IsBubble)
            {
                // Create the Bubble and Combine with the basic rectangle
                var custom = CreateTriangle();
                // Union merges the tail and box outlines into one filled shape without an internal
                // seam.
                var all = System.Windows.Media.Geometry.Combine(geometry, custom, GeometryCombineMode.Union, null);
                BaseGeometry = all;
            }
            else
            {
                BaseGeometry = geometry;
            }
        }

        private Geometry CreateTriangle()
        {
            // Example: with a 150 by 150 size and the default scales, the tip is (50, 180). The
            // tail base is two points 56.25 (3/8 of the shorter side) from the center (75, 75),
            // perpendicular to the direction of the tip.
            var bubblePoint = new Point(Size.Width * _scaleX, Size.Height * _scaleY);
            Point trianglePoint1, trianglePoint2;
            GetTrianglePoints(bubblePoint, out trianglePoint1, out trianglePoint2);
            var triangleGeometry = new StreamGeometry();
            using (StreamGeometryContext context = triangleGeometry.Open())
            {
                context.BeginFigure(bubblePoint, true, true);
                context.LineTo(trianglePoint1, true, true);
                context.LineTo(trianglePoint2, true, true);
                context.Close();
            }
            return triangleGeometry;
        }

        private void GetTrianglePoints(Point bubblePoint, out Point trianglePoint1, out Point trianglePoint2)
        {
            var center = new Point(Size.Width / 2, Size.Height / 2);
            // 得到单位方向向量
            var vec1 = bubblePoint - center;
            var len = System.Math.Pow(vec1.X * vec1.X + vec1.Y * vec1.Y, 0.5);
            // A tip exactly at the center has no direction, so a downward vector is used to avoid
            // dividing by zero.
            if (len == 0)
            {
                vec1 = new Vector(0, 1);
                len = 1;
            }
            // vec2 and vec3 are the unit direction rotated by ±90°, placing the tail base across
            // the box on either side of the center.
            var vec2 = new Vector(vec1.Y / len, -vec1.X / len);
            var vec3 = new Vector(-vec1.Y / len, vec1.X / len);
            // 得到三角形的缩放尺寸
            var scale = System.Math.Min(Size.Width, Size.Height) * 3 / 8;
            trianglePoint1 = center + vec2 * scale;
            trianglePoint2 = center + vec3 * scale;
        }

        private List<Point> GetRoundPoints(double cornerwidth)
        {
            var points = new List<Point>();
            // Assumes four key points at the corners, clockwise from the top-left, with 0 marking
            // the left or top edge. Example at 150 by 150 with cornerwidth 25: (25, 0); (125, 0),
            // (150, 25); (125, 150), (150, 125); (25, 150), (0, 125).
            for (int i = 0; i < KeyPoints.Count; ++i)
            {
                Point p = KeyPoints[i];
                // 计算第一个点
                double newX;
                if (p.X <= 0)
                    newX = p.X + cornerwidth;
                else
                    newX = p.X - cornerwidth;
                points.Add(new Point(newX, p.Y));

                // 计算第二个点
                if (i == 0)
                    continue;
                double newY;
                if (p.Y <= 0)
                    newY = p.Y + cornerwidth;
                else
                    newY = p.Y - cornerwidth;
                points.Add(new Point(p.X, newY));
            }
            // 添加第一个点
            points.Add(new Point(0, cornerwidth));
            // At the bottom-right corner, the horizontal point was added before the vertical one,
            // the reverse of the drawing order. Swapping indexes 3 and 4 makes the path run down
            // the right edge to (150, 125) and then arc to (125, 150).
            ExChangePoint(points, 3, 4);
            return points;
        }

        /// <summary>
        /// 交换点在原列表中的位置
        /// </summary>
        /// <param name="points"></param>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        private void ExChangePoint(List<Point> points, int index1, int index2)
        {
            Point temp = points[index1];
            points[index1] = points[index2];
            points[index2] = temp;
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // Handle 0 sits on the top edge, the corner radius in from the left, measured against
            // the shorter side.
            var size = Size.Width < Size.Height ? Size.Width : Size.Height;
            ControlPoints.Add(0, new Point(_cornerScale * size, 0));
            if (IsBubble)
                ControlPoints.Add(1, new Point(Size.Width * _scaleX, Size.Height * _scaleY));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Handle 0 adjusts the corner radius; every other index drags the bubble tail.
            if (index == 0)
                DrawRoundRectangle(index, point);
            else
                DrawRoundBubble(index, point);
            RedrawGeometry();
            InvalidateVisual();
        }

        protected override void SetTextLocationInfo()
        {
            if (1.0 / 7 * Size.Width >= 20)
                TextLocationInfo.Width = Size.Width - 20;
            else
                TextLocationInfo.Width = 6.0 / 7 * Size.Width;
        }

        private void DrawRoundRectangle(int index, Point point)
        {
            // Only the handle's X matters. For example, MinValue 150 and X 30 give 0.2, while X
            // 100 gives 0.67 and is capped at 0.5, a radius of half the shorter side.
            _cornerScale = point.X / MinValue;  // 重新计算缩放尺寸
            if (_cornerScale > 0.5)  // 如果大于0.5，说明超出边界
                _cornerScale = 0.5;
            else if (_cornerScale < 0)  // 负尺寸无效
                _cornerScale = 0;
            // 缩放尺寸限制在0到0.5之间
            ControlPoints[index] = new Point(_cornerScale * MinValue, 0);
        }

        private void DrawRoundBubble(int index, Point point)
        {
            _isHorizon = true;
            // The tail is stored as fractions of the size so it scales with the box; a point
            // outside the box gives a fraction below 0 or above 1.
            _scaleX = point.X / Size.Width;
            _scaleY = point.Y / Size.Height;
            ControlPoints[index] = point;
            var center1 = new Point(Size.Width / 4, Size.Height / 2);
            var center2 = new Point(Size.Width / 4 * 3, Size.Height / 2);
            var vec1 = center1 - point;
            var vec2 = center2 - point;
            var horizon = new Vector(1, 0);
            // _isHorizon is cleared when the line from the tip to either quarter-width center
            // point lies within 20° of horizontal.
            var angle1 = System.Math.Abs(Vector.AngleBetween(vec1, horizon));
            var angle2 = System.Math.Abs(Vector.AngleBetween(vec2, horizon));
            if (angle1 < 20 || angle1 > 160 || angle2 < 20 || angle2 > 160)
                _isHorizon = false;
        }

        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry()
            {
                GeometryType = ShapeType.ToString()
            };

            // Both adjusts are written even for plain rounded rectangles, and the corner entry
            // stores only ScaleX.
            geometry.Adjusts = new List<AdjustSaveInfo>
            {
                new AdjustSaveInfo{Id = CornerScaleId, ScaleX = _cornerScale},
                new AdjustSaveInfo{Id=BubbleTailId,ScaleX=_scaleX,ScaleY=_scaleY}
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

            // Entries are matched by Id, so their order does not matter and unknown Ids are
            // ignored. Key points and control points are not refreshed here.
            foreach (var item in adjustSaveInfos)
            {
                if (item.Id == CornerScaleId)
                {
                    _cornerScale = item.ScaleX;
                }
                else if (item.Id == BubbleTailId)
                {
                    _scaleX = item.ScaleX;
                    _scaleY = item.ScaleY;
                }
            }
        }

        public override void SetSymmetry()
        {
            // Only the tail is mirrored, across the vertical center line, so a tip at 1/3 of the
            // width moves to 2/3; non-bubble shapes return unchanged.
            if (!IsBubble) return;
            _scaleX = 1 - _scaleX;
            ClearAndSetControlPoints();
            RedrawGeometry();
            InvalidateVisual();
        }
    }
}
