/*
 * Builds stroke geometry in a unit space where the tip is a circle or a square. A node there has
 * size equal to its pressure factor. AddNodeFigures maps positions into that space, and the
 * subclasses build a tip or a tip plus a connection. AddPolygon and AddTip map points back with
 * the tip matrix and keep all figures in one winding, so a Nonzero fill merges them into one
 * outline.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 按笔尖形状生成笔迹节点的几何。
    /// 计算在“单位空间”里进行：笔尖矩阵的逆把椭圆笔尖变成圆、把矩形笔尖变成正方形，
    /// 节点在单位空间里是半径为压感的圆或半边长为压感的正方形，算完再用笔尖矩阵变换回来。
    /// </summary>
    internal abstract class StrokeNodeOperations
    {
        private readonly Matrix _unitToShape;
        private readonly Matrix _shapeToUnit;

        protected StrokeNodeOperations(StylusShape stylusShape)
        {
            _unitToShape = stylusShape.GetUnitShapeMatrix();
            // Matrix is a struct, so inverting this copy leaves _unitToShape unchanged.
            _shapeToUnit = _unitToShape;
            _shapeToUnit.Invert();
            // A mirroring tip matrix reverses every figure; the unit-space winding is flipped so
            // that all figures still share one winding after the mapping.
            IsMirrored = _unitToShape.Determinant < 0;
        }

        public static StrokeNodeOperations CreateInstance(StylusShape stylusShape)
        {
            // Any tip that is not Rectangle gets elliptical operations.
            return stylusShape.Tip == StylusTip.Rectangle
                ? new RectangleNodeOperations(stylusShape)
                : new EllipticalNodeOperations(stylusShape);
        }

        protected bool IsMirrored { get; }

        /// <summary>
        /// 把节点的笔尖以及它和前一个节点之间的连接部分加入几何
        /// </summary>
        public void AddNodeFigures(StreamGeometryContext context, StrokeNodeData node, StrokeNodeData lastNode)
        {
            // An empty node adds nothing.
            if (node.IsEmpty)
            {
                return;
            }

            Point center = ToUnit(node.Position);
            // The unit shape has radius 1, so the pressure factor is the node's radius. For a 10×6
            // ellipse with factor 1.45, the drawn semi-axes are 7.25 and 4.35.
            double radius = node.PressureFactor;
            // The first node has no predecessor, so only its tip is drawn.
            if (lastNode.IsEmpty)
            {
                AddTip(context, center, radius);
                return;
            }

            AddConnection(context, ToUnit(lastNode.Position), lastNode.PressureFactor, center, radius);
        }

        /// <summary>
        /// 只有一个节点时的笔尖
        /// </summary>
        protected abstract void AddTip(StreamGeometryContext context, Point center, double radius);

        /// <summary>
        /// 当前节点的笔尖加上它与前一个节点之间的连接部分，前一个节点的笔尖已由前一个节点加入
        /// </summary>
        protected abstract void AddConnection(StreamGeometryContext context, Point lastCenter, double lastRadius,
            Point center, double radius);

        protected Point ToUnit(Point point)
        {
            return _shapeToUnit.Transform(point);
        }

        protected Point ToShape(Point unitPoint)
        {
            return _unitToShape.Transform(unitPoint);
        }

        /// <summary>
        /// 加入一个单位空间里的多边形，点按逆时针给出（y 向上的数学方向，面积为正）
        /// </summary>
        protected void AddPolygon(StreamGeometryContext context, IReadOnlyList<Point> unitPoints)
        {
            // Fewer than three points enclose no area, so nothing is added.
            if (unitPoints.Count < 3)
            {
                return;
            }

            var points = new List<Point>(unitPoints.Count);
            foreach (Point unitPoint in unitPoints)
            {
                points.Add(ToShape(unitPoint));
            }

            // Reversing the points restores the shared winding that the mirroring matrix flipped.
            if (IsMirrored)
            {
                points.Reverse();
            }

            // The figure starts at the first point, which is then removed so PolyLineTo does not
            // repeat it. The figure is closed and filled. Its segments are not stroked, so only
            // the fill shows.
            context.BeginFigure(points[0], true, true);
            points.RemoveAt(0);
            context.PolyLineTo(points, false, true);
        }

        /// <summary>
        /// 多边形的有向面积，逆时针为正
        /// </summary>
        protected static double SignedArea(IReadOnlyList<Point> points)
        {
            // Shoelace sum. For the unit square (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1, 0,
            // so the area is 2/2 = 1, positive for counterclockwise.
            double area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Point a = points[i];
                Point b = points[(i + 1) % points.Count];
                area += a.X * b.Y - b.X * a.Y;
            }

            return area / 2;
        }
    }

    /// <summary>
    /// 椭圆笔尖：单位空间里每个节点是一个圆，两圆之间用外公切线围成的四边形连接
    /// </summary>
    internal sealed class EllipticalNodeOperations : StrokeNodeOperations
    {
        /// <summary>
        /// 用四段三次贝塞尔曲线近似四分之一圆时控制点到端点的相对距离
        /// </summary>
        private const double Kappa = 0.5522847498307936;

        public EllipticalNodeOperations(StylusShape stylusShape) : base(stylusShape)
        {
        }

        /// <summary>
        /// Draws a circle as four cubic Beziers in unit space, mapping every control point through
        /// the tip matrix, which turns it into the tip's ellipse.
        /// </summary>
        protected override void AddTip(StreamGeometryContext context, Point center, double radius)
        {
            // A zero or negative radius gives no figure.
            if (radius <= 0)
            {
                return;
            }

            // Four quarter arcs by increasing angle give the positive (counterclockwise) winding.
            var points = new List<Point>(12);
            Point start = ToShape(new Point(center.X + radius, center.Y));
            for (int quarter = 0; quarter < 4; quarter++)
            {
                double a0 = quarter * Math.PI / 2;
                double a1 = a0 + Math.PI / 2;
                var p0 = new Point(center.X + radius * Math.Cos(a0), center.Y + radius * Math.Sin(a0));
                var p3 = new Point(center.X + radius * Math.Cos(a1), center.Y + radius * Math.Sin(a1));
                // The first control point lies along the tangent at the arc's start. For the first
                // quarter it is (cx + r, cy + Kappa·r). The second lies along the tangent at the
                // arc's end, (cx + Kappa·r, cy + r), followed by the end point (cx, cy + r).
                points.Add(ToShape(new Point(p0.X - Kappa * radius * Math.Sin(a0), p0.Y + Kappa * radius * Math.Cos(a0))));
                points.Add(ToShape(new Point(p3.X + Kappa * radius * Math.Sin(a1), p3.Y - Kappa * radius * Math.Cos(a1))));
                points.Add(ToShape(p3));
            }

            if (IsMirrored)
            {
                // Reversing a closed Bezier chain: walk the control points backwards.
                points.Insert(0, start);
                // After the reverse, the first entry is the chain's last end point, which becomes
                // the new start and is removed from the list.
                points.Reverse();
                start = points[0];
                points.RemoveAt(0);
            }

            context.BeginFigure(start, true, true);
            context.PolyBezierTo(points, false, true);
        }

        protected override void AddConnection(StreamGeometryContext context, Point lastCenter, double lastRadius,
            Point center, double radius)
        {
            // Only the current tip is added here, because the previous node already added its own.
            AddTip(context, center, radius);

            Vector offset = center - lastCenter;
            double distance = offset.Length;
            // When one circle lies inside the other there are no outer tangents and the larger
            // circle already covers the connection.
            if (distance <= Math.Abs(lastRadius - radius) || distance < 1e-9)
            {
                return;
            }

            Vector u = offset / distance;
            var n = new Vector(-u.Y, u.X);
            // cos is the cosine of the angle between the center line and the tangent-point
            // normals. v1 and v2 are those normals, so each outer tangent touches each circle at
            // center + radius·v. With equal radii, cos is 0 and the quad is a band 2r wide along
            // the segment.
            double cos = (lastRadius - radius) / distance;
            double sin = Math.Sqrt(Math.Max(0, 1 - cos * cos));
            Vector v1 = cos * u + sin * n;
            Vector v2 = cos * u - sin * n;
            var quad = new List<Point>(4)
            {
                lastCenter + lastRadius * v2,
                center + radius * v2,
                center + radius * v1,
                lastCenter + lastRadius * v1,
            };
            // Whether the four points come out clockwise depends on the direction of motion, so
            // they are reversed when needed to give AddPolygon counterclockwise input.
            if (SignedArea(quad) < 0)
            {
                quad.Reverse();
            }

            AddPolygon(context, quad);
        }
    }

    /// <summary>
    /// 矩形笔尖：单位空间里每个节点是一个正方形，两节点之间取两个正方形的凸包
    /// </summary>
    internal sealed class RectangleNodeOperations : StrokeNodeOperations
    {
        public RectangleNodeOperations(StylusShape stylusShape) : base(stylusShape)
        {
        }

        protected override void AddTip(StreamGeometryContext context, Point center, double radius)
        {
            // The corners are listed counterclockwise with y up, so the square has positive area,
            // as AddPolygon expects.
            AddPolygon(context, Corners(center, radius));
        }

        protected override void AddConnection(StreamGeometryContext context, Point lastCenter, double lastRadius,
            Point center, double radius)
        {
            // Both squares are axis-aligned in unit space, so the convex hull of their eight
            // corners is exactly the area swept between them.
            var points = Corners(lastCenter, lastRadius);
            points.AddRange(Corners(center, radius));
            AddPolygon(context, ConvexHull(points));
        }

        private static List<Point> Corners(Point center, double radius)
        {
            return new List<Point>(8)
            {
                new Point(center.X - radius, center.Y - radius),
                new Point(center.X + radius, center.Y - radius),
                new Point(center.X + radius, center.Y + radius),
                new Point(center.X - radius, center.Y + radius),
            };
        }

        /// <summary>
        /// 单调链求凸包，结果按逆时针排列
        /// </summary>
        private static List<Point> ConvexHull(List<Point> points)
        {
            // Sorting by X, then Y, is the order the monotone chain needs. The two passes build
            // the lower hull and then the upper hull.
            points.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            var hull = new List<Point>(points.Count + 1);
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                for (int i = 0; i < points.Count; i++)
                {
                    Point p = pass == 0 ? points[i] : points[points.Count - 1 - i];
                    // A right turn or a collinear point (cross ≤ 0) pops the last hull point, so
                    // the hull keeps only strict left turns and drops duplicate corners.
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }

                    hull.Add(p);
                }

                // Each chain's last point is the next chain's first, so it is removed to avoid
                // listing it twice.
                hull.RemoveAt(hull.Count - 1);
            }

            return hull;
        }

        private static double Cross(Point o, Point a, Point b)
        {
            // Positive when o→a→b turns left (counterclockwise), negative for a right turn, and
            // zero when the points are collinear.
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
