/*
 * Models a rotated rounded-rectangle eraser footprint and the shape swept when it moves, and uses
 * both to decide which points an eraser stroke removes. RectangleErasingTester keeps the latest
 * footprint. On each move to a new centre it asks 圆角矩形.与另一圆角矩形相连 for a twelve-vertex polygon plus
 * six corner circles joining the old and new footprints, then answers hit, bounds and geometry
 * queries from that outline, or from the single footprint before one exists. A single footprint is
 * tested through 圆角矩形HitTester, which splits it into two crossing 旋转矩形 and four corner circles,
 * while 直线或线段 supplies the line offsets, distances and angles used to build the swept outline.
 * CornerRadiusRectangleEraserHandler plugs the tester into the base handler and, through
 * CornerRadiusRectangleEraserViewManager, adds, moves and removes the on-slide eraser view as a
 * touch starts, continues and finishes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing
{
    /// <summary>
    /// 表示 Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing.圆角矩形。
    /// </summary>
    public class 圆角矩形
    {
        /// <summary>
        /// All defining values are readonly and the angle is in degrees, so the two lazily filled
        /// caches below never need refreshing.
        /// </summary>
        private readonly Double 宽度;
        private readonly Double 高度;
        private readonly Double 圆角半径;
        private readonly Point 中心点;
        private readonly Double 旋转角度;
        private Point[]? 所有圆角的圆心缓存;
        private 圆角矩形HitTester? LocalTester;

        /// <summary>
        /// 初始化 Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing.圆角矩形 类的新实例。
        /// </summary>
        /// <param name="width">圆角矩形的宽度。</param>
        /// <param name="height">圆角矩形的高度。</param>
        /// <param name="radius">圆角矩形的圆角半径。</param>
        /// <param name="position">圆角矩形的圆心位置。</param>
        /// <param name="angle">圆角矩形的角度（以角度为单位）。</param>
        public 圆角矩形(Double width, Double height, Double radius, Point position, Double angle)
        {
            // Only negative values are rejected here, so a zero width, height or radius passes
            // these three checks.
            if (width < 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), $"圆角矩形的宽度必须大于 0。");
            }
            if (height < 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(height), $"圆角矩形的高度必须大于 0。");
            }
            if (radius < 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(radius), $"圆角矩形的圆角半径必须大于 0。");
            }
            // Each side must hold two corner circles: with radius 3, a width of 5 throws, while a
            // width of exactly 6 passes and leaves no straight edge between the circles.
            if (width < radius + radius)
            {
                throw new ArgumentOutOfRangeException(nameof(width), $"圆角矩形的宽度必须大于两倍的圆角半径。");
            }
            if (height < radius + radius)
            {
                throw new ArgumentOutOfRangeException(nameof(height), $"圆角矩形的高度必须大于两倍的圆角半径。");
            }

            this.宽度 = width;
            this.高度 = height;
            this.圆角半径 = radius;
            this.中心点 = position;
            this.旋转角度 = angle;
        }

        /// <summary>
        /// 获取圆角矩形的宽度。
        /// </summary>
        public Double Width => this.宽度;

        /// <summary>
        /// 获取圆角矩形的高度。
        /// </summary>
        public Double Height => this.高度;

        /// <summary>
        /// 获取圆角矩形的圆角半径。
        /// </summary>
        public Double Radius => this.圆角半径;

        /// <summary>
        /// 获取圆角矩形旋转后的圆心。
        /// </summary>
        public Point Position => this.中心点;

        /// <summary>
        /// 获取一个圆角矩形对象围绕自身圆心旋转的角度（以角度为单位）。
        /// </summary>
        public Double Angle => this.旋转角度;

        /// <summary>
        /// 获取包含与另一圆角矩形相连后所得的包含途径范围的图形信息。
        /// </summary>
        /// <param name="to">要相连的另一圆角矩形。</param>
        /// <returns>包含与 to 相连后所得的包含途径范围的图形信息。</returns>
        public DebuggablePathInfo 与另一圆角矩形相连(圆角矩形 to)
        {
            // Builds the outline swept when this footprint moves to `to`: two side lines tangent
            // to the outer corner circles on either side of the travel direction, plus the far
            // corner at each end with short joins to the sides. The result is twelve polygon
            // vertices and six circle centres.
            DebuggablePathInfo pathInfo = new DebuggablePathInfo();

            // Line through both centres; its constructor throws ArgumentException when the two
            // positions are equal, so this method needs distinct centres.
            直线或线段 位置连线 = new 直线或线段(this.Position, to.Position);
            pathInfo.位置连线 = 位置连线;

            (Point, Point) thisPointPair = this.求最远的圆角圆心(位置连线);
            (Point, Point) otherPointPair = to.求最远的圆角圆心(位置连线);

            // Each footprint supplies its two corner centres farthest from the centre line.
            // Connectors 1 and 2 join them index to index, 3 and 4 join them crosswise, and only
            // one pairing is kept.
            直线或线段 path圆心连线1 = new 直线或线段(thisPointPair.Item1, otherPointPair.Item1);
            直线或线段 path圆心连线2 = new 直线或线段(thisPointPair.Item2, otherPointPair.Item2);
            直线或线段 path圆心连线3_反 = new 直线或线段(thisPointPair.Item1, otherPointPair.Item2);
            直线或线段 path圆心连线4_反 = new 直线或线段(thisPointPair.Item2, otherPointPair.Item1);

            // AngleBetween returns 0 to 90 degrees, so the pairing whose first connector runs
            // closer to the direction of travel wins; on a tie the crosswise pairing is taken.
            if(path圆心连线1.AngleBetween(位置连线) < path圆心连线3_反.AngleBetween(位置连线))
            {
                pathInfo.路径圆心连线1 = path圆心连线1;
                pathInfo.路径圆心连线2 = path圆心连线2;
            }
            else
            {
                pathInfo.路径圆心连线1 = path圆心连线3_反;
                pathInfo.路径圆心连线2 = path圆心连线4_反;
            }
            直线或线段 line1 = pathInfo.路径圆心连线1;
            直线或线段 line2 = pathInfo.路径圆心连线2;

            // From each footprint's two remaining corners, takes the one farthest from the other
            // footprint's centre: the trailing corner of this footprint and the leading corner of
            // `to`.
            Point point1 = this.求最远的圆角圆心(to.Position, line1.Point1, line2.Point1);
            Point point2 = to.求最远的圆角圆心(this.Position, line1.Point2, line2.Point2);

            // Each side line moves out by one radius, to the copy farther from this.Position, so
            // it becomes tangent to the two corner circles it joins.
            直线或线段 path边线1 = line1.求远离后的新直线(位置连线, this.Radius);
            直线或线段 path边线2 = line2.求远离后的新直线(位置连线, this.Radius);

            // Short joins from each end corner to the two side-connector ends on the same
            // footprint; connectors 7 and 8 lie on `to`'s side.
            直线或线段 path圆心连线5 = new 直线或线段(point1, line1.Point1);
            直线或线段 path圆心连线6 = new 直线或线段(point1, line2.Point1);

            直线或线段 path圆心连线7 = new 直线或线段(line1.Point2, point2);
            直线或线段 path圆心连线8 = new 直线或线段(point2, line2.Point2);

            // Unshifted corner centres kept as circle centres; each equals an endpoint of a
            // connector built above.
            Point point不经远离变换 = line1.Point1;
            Point point不经远离变换2 = path圆心连线7.Point1;
            Point point不经远离变换3 = path圆心连线8.Point2;
            Point point不经远离变换4 = path圆心连线6.Point2;

            // Each short join is pushed out by one radius away from its own footprint's centre,
            // making it tangent to its two corner circles on the outer side.
            直线或线段 path补充线1 = path圆心连线5.求远离后的新直线(this.Position, this.Radius);
            直线或线段 path补充线2 = path圆心连线6.求远离后的新直线(this.Position, this.Radius);
            直线或线段 path补充线3 = path圆心连线7.求远离后的新直线(to.Position, this.Radius);
            直线或线段 path补充线4 = path圆心连线8.求远离后的新直线(to.Position, this.Radius);

            // The vertices walk the outline: trailing corner, side 1 from this footprint to `to`,
            // leading corner, then side 2 back. Side 2 and join 2 are listed Point2 first so the
            // walk stays continuous, and each circle centre sits between the two vertices offset
            // from it.
            pathInfo.十二边形顶点 = new Point[]
            {
                path补充线1.Point1, path补充线1.Point2,
                path边线1.Point1, path边线1.Point2,
                path补充线3.Point1, path补充线3.Point2,
                path补充线4.Point1, path补充线4.Point2,
                path边线2.Point2, path边线2.Point1,
                path补充线2.Point2, path补充线2.Point1,
            };
            // Order matches the corners visited above: trailing, side 1 start and end, leading,
            // side 2 end and start.
            pathInfo.补齐十二边形顶点空隙的六个圆的圆心 = new Point[]
            {
                point1, point不经远离变换, point不经远离变换2, point2, point不经远离变换3, point不经远离变换4,
            };

            // A non-negative turn value for the first three centres, collinear included, sends
            // both arrays through ReverseAsEnumerable together. The lists then come out in one
            // rotational direction whichever pairing was chosen.
            if (IsClockwise(point1, point不经远离变换, point不经远离变换2))
            {
                pathInfo.十二边形顶点 = pathInfo.十二边形顶点.ReverseAsEnumerable().ToArray();
                pathInfo.补齐十二边形顶点空隙的六个圆的圆心 = pathInfo.补齐十二边形顶点空隙的六个圆的圆心.ReverseAsEnumerable().ToArray();
            }

            // The circles and every offset above use this footprint's radius, including the
            // offsets on `to`'s side.
            pathInfo.圆角半径 = this.Radius;

            return pathInfo;
        }

        private Point 求最远的圆角圆心(Point point, params Point[] 不参与计算的圆角圆心集合)
        {
            // Drops corners equal to an excluded point and ranks the rest by straight-line
            // distance from point, farthest first. First throws InvalidOperationException if every
            // corner is excluded.
            return 所有圆角的圆心
                .Where(p => !不参与计算的圆角圆心集合.Contains(p))
                .Select(p => (Math.Sqrt((p.X - point.X) * (p.X - point.X) + (p.Y - point.Y) * (p.Y - point.Y)), p))
                .OrderByDescending(x => x.Item1)
                .First()
                .p;
        }

        private (Point, Point) 求最远的圆角圆心(直线或线段 line)
        {
            // Corner centres are symmetric about Position, so opposite corners (0 and 2, 1 and 3)
            // are equally far from any line through Position and lie on opposite sides of it; the
            // two largest distances therefore normally form one diagonal pair.
            Point[] points = this.所有圆角的圆心;

            var pointWithArea = points
                .Select(圆心 => (line.GetDistance(圆心), 圆心))
                .OrderByDescending(x => x.Item1)
                .ToArray();

            // When all four distances lie within 0.125 of the largest, as when the line runs
            // parallel to one of the rectangle's own sides, diagonal corners 0 and 2 are used.
            if (判定长度近似相等(pointWithArea.Select(p => p.Item1).ToArray()))
            {
                return (points[0], points[2]);
            }
            return (pointWithArea[0].Item2, pointWithArea[1].Item2);
        }

        private Point[] 求所有圆角的圆心()
        {
            // Corner centres sit at (±(Width/2 − Radius), ±(Height/2 − Radius)) in local axes,
            // listed around the rectangle so indices 0 and 2 are diagonal. Width 20, height 14,
            // radius 2 gives (8,5), (−8,5), (−8,−5), (8,−5).
            Point pointWithArea1 = this.已知未旋转的圆角圆心坐标求旋转后的圆角圆心坐标(
                Width / 2 - Radius, Height / 2 - Radius);

            Point pointWithArea2 = this.已知未旋转的圆角圆心坐标求旋转后的圆角圆心坐标(
                -Width / 2 + Radius, Height / 2 - Radius);

            Point pointWithArea3 = this.已知未旋转的圆角圆心坐标求旋转后的圆角圆心坐标(
                -Width / 2 + Radius, -Height / 2 + Radius);

            Point pointWithArea4 = this.已知未旋转的圆角圆心坐标求旋转后的圆角圆心坐标(
                Width / 2 - Radius, -Height / 2 + Radius);

            return new Point[]
            {
                pointWithArea1,
                pointWithArea2,
                pointWithArea3,
                pointWithArea4,
            };
        }

        /// <summary>
        /// 获取经过旋转后的四个圆角的圆心。
        /// </summary>
        public Point[] 所有圆角的圆心 => this.所有圆角的圆心缓存 ??= this.求所有圆角的圆心();

        private Point 已知未旋转的圆角圆心坐标求旋转后的圆角圆心坐标(Double x, Double y)
        {
            double px = this.Position.X;
            double py = this.Position.Y;

            // Angle is in degrees; the local offset is rotated about the origin and then shifted
            // by Position. At 90 degrees, (8,5) becomes (−5,8) before the shift.
            double theta = this.Angle * Math.PI / 180.0;

            // 应用标准二维旋转矩阵
            return new Point
            (
                x * Math.Cos(theta) - y * Math.Sin(theta) + px,
                x * Math.Sin(theta) + y * Math.Cos(theta) + py
            );
        }

        /// <summary>
        /// 检查输入的每一个值是否都近似相等。
        /// </summary>
        /// <param name="values">要检查的值。</param>
        /// <returns>如果每一个值都近似相等时则为 true，否则返回 false。</returns>
        private static bool 判定长度近似相等(params Double[] values)
        {
            // An empty array counts as all equal. Otherwise each value is compared with the first:
            // [3.0, 3.1, 2.9] passes and [3.0, 2.8] does not.
            if (values.Length == 0) return true;

            Double first = values[0];
            return values.All(x => Math.Abs(x - first) < 0.125);
        }

        /// <summary>
        /// 判断三个点 pA, pB, pC 是否按顺时针排列
        /// </summary>
        /// <returns>如果按顺时针排列则为 true，否则返回 false。</returns>
        private static Boolean IsClockwise(Point pa, Point pb, Point pc)
        {
            // Sign of the cross product of (pa − pb) and (pc − pb); collinear points give zero and
            // count as clockwise.
            return (pa.X - pb.X) * (pc.Y - pb.Y)
                    - (pa.Y - pb.Y) * (pc.X - pb.X) >= 0;
        }

        /// <summary>
        /// 检查指定的点是否包含在圆角矩形的边界框中。
        /// </summary>
        /// <param name="point">要检查的点。</param>
        /// <returns>true，如果这个点包含在圆角矩形的边界框中；否则为false。</returns>
        public Boolean Contains(Point point)
        {
            // Delegates to the hit tester, which is created on first use and kept in LocalTester;
            // its precomputed pieces stay valid because the defining fields are readonly.
            return this.GetHitTester().Contains(point);
        }

        /// <summary>
        /// 获取此圆角矩形的边界范围。
        /// </summary>
        /// <remarks>
        /// 边界都是平行于坐标轴的矩形。
        /// </remarks>
        /// <returns>从此圆角矩形的其中一个顶点开始扩散到另外的顶点范围矩形。</returns>
        public Rect GetBounds()
        {
            return this.GetHitTester().GetBounds();
        }

        /// <summary>
        /// 未经变换的圆角矩形、旋转矩形、旋转矩形的范围矩形、旋转矩形的算法测试。
        /// </summary>
        private 圆角矩形HitTester GetHitTester()
        {
            return this.LocalTester ?? (this.LocalTester = new 圆角矩形HitTester(this));
        }
    }

    /// <summary>
    /// Splits a rounded rectangle into two rotated crossing rectangles plus its four corner
    /// circles, and answers containment and axis-aligned bounds from those pieces.
    /// </summary>
    internal class 圆角矩形HitTester
    {
        private readonly 旋转矩形 incirclesRect1;
        private readonly 旋转矩形 incirclesRect2;
        private readonly Point[] allCornerCenters;
        private readonly double cornerRadius;
        private readonly Point position;
        private readonly double rotationRadians;

        /// <summary>
        /// 初始化 Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing.圆角矩形HitTester 类的新实例。
        /// </summary>
        public 圆角矩形HitTester(圆角矩形 圆角矩形)
        {
            // 构造包含圆角矩形顶点数据的两个正矩形信息
            double w = 圆角矩形.Width;
            // Example with width 20, height 14, radius 2: rectangle 1 spans x −8..8 and y −7..7,
            // rectangle 2 spans x −10..10 and y −5..5, and circles of radius 2 at (±8, ±5) fill
            // the four corners the rectangles leave out.
            double h = 圆角矩形.Height;
            double r = 圆角矩形.Radius;
            this.position = 圆角矩形.Position;
            this.rotationRadians = 圆角矩形.Angle * Math.PI / 180.0;

            // 如果只有纵向的两个圆角的话，那么正矩形就只有一个，不会出现两个矩形。
            // 矩形1的AB交点
            double rect1_a_x = r - w / 2;
            double rect1_a_y = -h / 2;

            // 矩形1的BC交点
            double rect1_b_x = w / 2 - r;
            double rect1_b_y = -h / 2;

            // 矩形1的CD交点
            double rect1_c_x = r - w / 2;
            double rect1_c_y = h / 2;

            // 矩形1的DA交点
            double rect1_d_x = w / 2 - r;
            double rect1_d_y = h / 2;

            // Corners go in as A=(minX,minY), B=(maxX,minY), C=(minX,maxY), D=(maxX,maxY) in local
            // coordinates. 旋转矩形.Contains builds its edges from A to B and from A to C, so A must
            // be the corner between them.
            this.incirclesRect1 = this.创建旋转之后的矩形(
                rect1_a_x, rect1_a_y,
                rect1_b_x, rect1_b_y,
                rect1_c_x, rect1_c_y,
                rect1_d_x, rect1_d_y);

            // 如果只有横向的两个圆角的话，那么正矩形就只有一个，不会出现两个矩形。
            // 矩形2的AB交点
            double rect2_a_x = -w / 2;
            double rect2_a_y = r - h / 2;

            // 矩形2的BC交点
            double rect2_b_x = w / 2;
            double rect2_b_y = r - h / 2;

            // 矩形2的CD交点
            double rect2_c_x = -w / 2;
            double rect2_c_y = h / 2 - r;

            // 矩形2的DA交点
            double rect2_d_x = w / 2;
            double rect2_d_y = h / 2 - r;

            this.incirclesRect2 = this.创建旋转之后的矩形(
                rect2_a_x, rect2_a_y,
                rect2_b_x, rect2_b_y,
                rect2_c_x, rect2_c_y,
                rect2_d_x, rect2_d_y);

            // 构造拐角处需要加上的4个圆
            this.allCornerCenters = 圆角矩形.所有圆角的圆心;
            this.cornerRadius = 圆角矩形.Radius;
        }

        /// <summary>
        /// 检查保存到该对象中的点是否包含在圆角矩形的边界范围内（非测量渐变边界范围）。
        /// </summary>
        /// <remarks>
        /// 点包含在圆角矩形的边界范围内，包括点和矩形边界内部的任意点。
        /// </remarks>
        /// <returns>如果此点包含在圆角矩形的边界范围内，则为 true。否则为 false。</returns>
        public Boolean Contains(Point point)
        {
            // Evaluation stops at the first piece that holds the point. The rectangle tests
            // exclude their borders, so a point on one rectangle's border still counts when
            // another piece holds it.
            return
                // 先计算正矩形1是否包含该点
                this.矩形1.Contains(point)
                // 如果不是，就计算正矩形2是否包含该点
                || this.矩形2.Contains(point)
                // 如果还不是，那么就计算角落处需要补齐的四个圆是否包含该点
                || Geometry2DHelper.ContainsInCircles(point, this.所有圆角的圆心, this.圆角半径);
        }

        private 旋转矩形 创建旋转之后的矩形(
            Double ax, Double ay,
            Double bx, Double by,
            Double cx, Double cy,
            Double dx, Double dy)
        {
            // Each local corner is rotated by the rectangle's angle and moved to its centre.
            Point a = this.已知未旋转的相对圆角矩形中心点的坐标求旋转后的相对于零点的坐标(ax, ay);
            Point b = this.已知未旋转的相对圆角矩形中心点的坐标求旋转后的相对于零点的坐标(bx, by);
            Point c = this.已知未旋转的相对圆角矩形中心点的坐标求旋转后的相对于零点的坐标(cx, cy);
            Point d = this.已知未旋转的相对圆角矩形中心点的坐标求旋转后的相对于零点的坐标(dx, dy);

            旋转矩形 incircleRect = new 旋转矩形(a, b, c, d);
            return incircleRect;
        }

        /// <summary>
        /// 计算最终要用于命中的矩形一。
        /// </summary>
        public 旋转矩形 矩形1 => this.incirclesRect1;

        /// <summary>
        /// 计算最终要用于命中的矩形二。
        /// </summary>
        public 旋转矩形 矩形2 => this.incirclesRect2;

        /// <summary>
        /// 获取圆角矩形四个圆角的圆心。
        /// </summary>
        public Point[] 所有圆角的圆心 => this.allCornerCenters;

        /// <summary>
        /// 获取圆角矩形的圆角半径。
        /// </summary>
        public Double 圆角半径 => this.cornerRadius;

        /// <summary>
        /// 获取此对象中的圆角矩形的中心点。
        /// </summary>
        public Point Position => this.position;

        /// <summary>
        /// 获取此对象中的圆角矩形的旋转角度（以弧度为单位）。
        /// </summary>
        public Double 旋转角度弧度 => this.rotationRadians;

        /// <summary>
        /// 获取使用相对于未经旋转的圆角矩形对象中心点坐标的左上角的点，经过旋转后相对于零点的坐标。
        /// </summary>
        private Point 已知未旋转的相对圆角矩形中心点的坐标求旋转后的相对于零点的坐标(Double x, Double y)
        {
            double px = this.Position.X;
            double py = this.Position.Y;

            // Same rotation as in 圆角矩形, but the angle was already converted to radians in the
            // constructor.
            double theta = this.旋转角度弧度;

            // 应用标准二维旋转矩阵
            return new Point
            (
                x * Math.Cos(theta) - y * Math.Sin(theta) + px,
                x * Math.Sin(theta) + y * Math.Cos(theta) + py
            );
        }

        /// <summary>
        /// 获取经过变换之后的圆角矩形的范围边界，用于命中测试以及计算模糊化矩形的边界。
        /// </summary>
        /// <returns>经过变换之后的圆角矩形的范围边界。</returns>
        public Rect GetBounds()
        {
            // Starting from a zero-size rectangle at a real vertex means the union grows from
            // there; starting from Rect.Empty would behave differently. Corner arcs can reach past
            // the two rectangles, so the bounds of the four corner circles are added as well.
            Rect bounds = new Rect(this.矩形1.A, new Size(0, 0));
            Point[] points = new Point[]
            {
                this.矩形1.A, this.矩形1.B, this.矩形1.C, this.矩形1.D, this.矩形2.A, this.矩形2.B, this.矩形2.C, this.矩形2.D,
            };
            foreach (Point point in points)
            {
                bounds.Union(point);
            }
            foreach (Point center in this.所有圆角的圆心)
            {
                // Each circle adds a square of side 2 × radius around its centre; radius 2 at
                // (8,5) spans x 6..10 and y 3..7.
                bounds.Union(new Rect(center.X - this.圆角半径, center.Y - this.圆角半径, this.圆角半径 * 2, this.圆角半径 * 2));
            }
            return bounds;
        }
    }

    /// <summary>
    /// Holds four corner points of an already rotated rectangle; the constructor does not check
    /// that they form one.
    /// </summary>
    internal class 旋转矩形
    {
        private readonly Point boundsA;
        private readonly Point boundsB;
        private readonly Point boundsC;
        private readonly Point boundsD;

        /// <summary>
        /// 初始化 Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing.旋转矩形 类的新实例。
        /// </summary>
        public 旋转矩形(Point a, Point b, Point c, Point d)
        {
            this.boundsA = a;
            this.boundsB = b;
            this.boundsC = c;
            this.boundsD = d;
        }

        /// <summary>
        /// 获取当前旋转矩形的左上角的命中点。
        /// </summary>
        public Point A => this.boundsA;

        /// <summary>
        /// 获取当前旋转矩形的右上角的命中点。
        /// </summary>
        public Point B => this.boundsB;

        /// <summary>
        /// 获取当前旋转矩形的左下角的命中点。
        /// </summary>
        public Point C => this.boundsC;

        /// <summary>
        /// 获取当前旋转矩形的右下角的命中点。
        /// </summary>
        public Point D => this.boundsD;

        /// <summary>
        /// 判断输入的点是否在当前旋转矩形内。
        /// </summary>
        /// <param name="point">要判断的点。</param>
        /// <returns>如果点在当前旋转矩形内则为 true，否则为 false。</returns>
        public Boolean Contains(Point point)
        {
            // Projects the point onto the two edges leaving A. M is inside when its dot product
            // with AB lies strictly between 0 and |AB|², and likewise with AC.
            Vector AM = point - this.A;

            Vector AB = this.B - this.A;
            // WPF's Vector * Vector is the dot product. For A=(0,0), B=(4,0), C=(0,2), M=(1,1): 4
            // lies in (0,16) and 2 in (0,4), so M is inside; M=(4,1) gives 16, not below 16, so it
            // is outside.
            Double cppOfABAndAM = AM * AB;
            Double dppOfAB = AB * AB;

            Vector AD = this.C - this.A;
            Double cppOfADAndAM = AM * AD;
            Double dppOfAD = AD * AD;

            // Strict comparisons exclude the border. An edge of zero length, such as rectangle 1
            // when width equals twice the radius, makes the test always false.
            if (0d < cppOfABAndAM && cppOfABAndAM < dppOfAB
                && 0d < cppOfADAndAM && cppOfADAndAM < dppOfAD)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A line through two points in general form a·x + b·y + c = 0. Distances are to the infinite
    /// line, and the stored points mark where offset copies begin and end.
    /// </summary>
    public readonly struct 直线或线段
    {
        private readonly Double coefficientOfX;
        private readonly Double coefficientOfY;
        private readonly Double constant;

        private readonly Point point1;
        private readonly Point point2;

        public 直线或线段(Point p1, Point p2)
        {
            // Equal points would give a = b = 0, and every later distance would divide by zero.
            if (p1 == p2)
            {
                throw new ArgumentException($"线段的起点和终点不能是同一个点。", nameof(p2));
            }
            this.point1 = p1;
            this.point2 = p2;
            // Example (0,0) to (4,0): a = 0, b = 4, c = 0, so the line is 4y = 0, with normal (a,
            // b).
            this.coefficientOfX = p1.Y - p2.Y;
            this.coefficientOfY = p2.X - p1.X;
            this.constant = p1.X * p2.Y - p2.X * p1.Y;
        }

        public Point Point1 => this.point1;
        public Point Point2 => this.point2;

        public Double GetDistance(Point point)
        {
            Double x = point.X;
            Double y = point.Y;

            // Point-to-line distance |a·x + b·y + c| / √(a² + b²); for the line above, (1,3) gives
            // 12 / 4 = 3.
            return Math.Abs(this.coefficientOfX * x + this.coefficientOfY * y + this.constant) / Math.Sqrt(this.coefficientOfX * this.coefficientOfX + this.coefficientOfY * this.coefficientOfY);
        }

        public 直线或线段 求远离后的新直线(Point reference, Double offset)
        {
            // Dividing (a, b) by L gives the unit normal scaled by offset. For (0,0)–(4,0) with
            // offset 2 the shift is (0,2), giving copies at y = −2 and y = 2; reference (1,3) is 5
            // from the first and 1 from the second, so y = −2 is returned.
            Double L = Math.Sqrt(this.coefficientOfX * this.coefficientOfX + this.coefficientOfY * this.coefficientOfY) / offset;
            Double deltaXWithA = this.coefficientOfX / L;
            Double deltaYWithB = this.coefficientOfY / L;

            直线或线段 boost1 = new 直线或线段(new Point(this.Point1.X - deltaXWithA, this.Point1.Y - deltaYWithB), new Point(this.Point2.X - deltaXWithA, this.Point2.Y - deltaYWithB));
            直线或线段 boost2 = new 直线或线段(new Point(this.Point1.X + deltaXWithA, this.Point1.Y + deltaYWithB), new Point(this.Point2.X + deltaXWithA, this.Point2.Y + deltaYWithB));

            // Equal distances, including a reference lying on this line, return the copy shifted
            // by +delta.
            if (boost1.GetDistance(reference) > boost2.GetDistance(reference))
            {
                return boost1;
            }
            else
            {
                return boost2;
            }
        }

        public 直线或线段 求远离后的新直线(直线或线段 reference, Double offset)
        {
            Double L = Math.Sqrt(this.coefficientOfX * this.coefficientOfX + this.coefficientOfY * this.coefficientOfY) / offset;
            Double deltaXWithA = this.coefficientOfX / L;
            Double deltaYWithB = this.coefficientOfY / L;

            直线或线段 boost1 = new 直线或线段(new Point(this.Point1.X - deltaXWithA, this.Point1.Y - deltaYWithB), new Point(this.Point2.X - deltaXWithA, this.Point2.Y - deltaYWithB));
            直线或线段 boost2 = new 直线或线段(new Point(this.Point1.X + deltaXWithA, this.Point1.Y + deltaYWithB), new Point(this.Point2.X + deltaXWithA, this.Point2.Y + deltaYWithB));

            // Distance is measured to the reference line's first point only.
            if (boost1.GetDistance(reference.Point1) > boost2.GetDistance(reference.Point1))
            {
                return boost1;
            }
            else
            {
                return boost2;
            }
        }

        public Double AngleBetween(直线或线段 other)
        {
            Double a1 = this.coefficientOfX;
            Double a2 = this.coefficientOfY;
            Double b1 = other.coefficientOfX;
            Double b2 = other.coefficientOfY;

            // Compares the normals (a, b), whose angle equals the angle between the lines; the
            // absolute value folds the result into 0 to 90 degrees whatever the point order.
            Double cos = Math.Abs((a1 * b1 + a2 * b2) / (Math.Sqrt(a1 * a1 + a2 * a2) * Math.Sqrt(b1 * b1 + b2 * b2)));

            // 防止精度误差导致 cos 超出 [0, 1]
            cos = Math.Max(0, cos);
            cos = Math.Min(1, cos);

            // A horizontal line and one through (0,0) and (1,1) give cos ≈ 0.707, so 45 degrees.
            Double angle = Math.Acos(cos) * 180.0 / Math.PI;
            return angle;
        }
    }

    /// <summary>
    /// Eraser handler for the rounded-rectangle shape: the tester decides which points are erased,
    /// and the view manager keeps the on-slide eraser view in step with the touch.
    /// </summary>
    public class CornerRadiusRectangleEraserHandler : HighPrecisionEraserHandler
    {
        private readonly CornerRadiusRectangleEraserViewManager cornerRadiusRectangleEraserViewManager;
        private readonly RectangleErasingTester rectangleErasingTester = new RectangleErasingTester();

        public CornerRadiusRectangleEraserHandler(
            Int32 id,
            Slide currentSlide,
            EraserSettings eraserSettings,
            Board board,
            ErasingSynchronizer erasingSynchronizer)
            : base(id, currentSlide, eraserSettings, board, erasingSynchronizer)
        {
            this.cornerRadiusRectangleEraserViewManager = new CornerRadiusRectangleEraserViewManager(currentSlide, eraserSettings);
        }

        private CornerRadiusRectangleEraserViewManager CornerRadiusRectangleEraserViewManager => this.cornerRadiusRectangleEraserViewManager;

        private void DrawCore(DebuggablePathInfo path)
        {
        }

        private RectangleErasingTester RectangleErasingTester => this.rectangleErasingTester;

        protected override IErasingTester ErasingTester => this.RectangleErasingTester;

        protected override void OnStartEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            this.CornerRadiusRectangleEraserViewManager.AddToSlide(eraserTouchEventArgs);
        }

        protected override void OnContinueEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            this.CornerRadiusRectangleEraserViewManager.MoveEraserVisual(eraserTouchEventArgs);

            base.OnContinueEraser(eraserTouchEventArgs);
        }

        protected override void OnFinishEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            this.CornerRadiusRectangleEraserViewManager.RemoveEraserView();
        }
    }

    internal class CornerRadiusRectangleEraserView : HighPrecisionEraserViewBase
    {
        public CornerRadiusRectangleEraserView()
            : base(Sytazo.Paint.Inks.Resources.CornerRadiusRectangleEraserViewBuilder.GetEraserDrawingVisual())
        {
        }

        public Geometry GetEraserViewGeometry()
        {
            Rect rect = new Rect(this.X, this.Y, this.Width, this.Height);
            // The view uses a fixed corner radius of 5 by 5, while the tester divides 5 by
            // SlideScaleX.
            Geometry eraserGeometry = new RectangleGeometry(rect, 5, 5);
            Point center = rect.Center();
            // RotateTransform takes degrees and rotates about the rectangle's centre.
            eraserGeometry.Transform = new RotateTransform(this.Rotation, center.X, center.Y);
            return eraserGeometry;
        }
    }

    internal class CornerRadiusRectangleEraserViewManager
    {
        private readonly Slide currentSlide;
        private readonly EraserSettings eraserSettings;
        private CornerRadiusRectangleEraserView? cornerRadiusRectangleEraserView;

        public CornerRadiusRectangleEraserViewManager(Slide currentSlide, EraserSettings eraserSettings)
        {
            this.currentSlide = currentSlide;
            this.eraserSettings = eraserSettings;
        }

        public Slide CurrentSlide => this.currentSlide;

        public EraserSettings EraserSettings => this.eraserSettings;

        public CornerRadiusRectangleEraserView? CornerRadiusRectangleEraserView { get => this.cornerRadiusRectangleEraserView; set => this.cornerRadiusRectangleEraserView = value; }

        public void AddToSlide(EraserTouchEventArgs eraserTouchEventArgs)
        {
            // Each call makes a fresh view, positions it, then adds it to the slide.
            this.CornerRadiusRectangleEraserView = new CornerRadiusRectangleEraserView();
            this.MoveEraserVisual(eraserTouchEventArgs);
            this.CurrentSlide.AddUtilities(this.CornerRadiusRectangleEraserView);
        }

        public void MoveEraserVisual(in EraserTouchEventArgs eraserTouchEventArgs)
        {
            // With no view yet, AddToSlide creates one and calls back here, where the view now
            // exists, so the recursion stops after one level.
            if (this.CornerRadiusRectangleEraserView == null)
            {
                this.AddToSlide(eraserTouchEventArgs);
            }

            // The touch point becomes the view's centre: X 100 with width 40 puts the left edge at
            // 80.
            this.CornerRadiusRectangleEraserView!.X = eraserTouchEventArgs.X - eraserTouchEventArgs.Width / 2;
            this.CornerRadiusRectangleEraserView.Y = eraserTouchEventArgs.Y - eraserTouchEventArgs.Height / 2;
            this.CornerRadiusRectangleEraserView.Width = eraserTouchEventArgs.Width;
            this.CornerRadiusRectangleEraserView.Height = eraserTouchEventArgs.Height;
            this.CornerRadiusRectangleEraserView.Rotation = eraserTouchEventArgs.Rotation;
        }

        public void RemoveEraserView()
        {
            this.CurrentSlide.RemoveUtilities(this.CornerRadiusRectangleEraserView);
        }
    }

    /// <summary>
    /// Keeps the latest eraser footprint and the swept outline from the previous footprint to it.
    /// Erase checks, bounds and drawing geometry come from whichever exists, with the outline
    /// preferred.
    /// </summary>
    internal class RectangleErasingTester : ErasingTesterBase, IErasingTester
    {
        private Rect? _boundsCache;
        private 圆角矩形? 圆角矩形;
        private 两个圆角矩形相连后所得的包含途径范围的图形信息? 图形信息;
        private StreamGeometry? streamGeometry;

        protected override Boolean CheckCanEraseTest()
        {
            // 检查源是否完好。
            if (this.图形信息 == null)
            {
                // Testing can start as soon as a single footprint exists, before any swept
                // outline.
                if (this.圆角矩形 == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        protected override Boolean CheckErasedPoint(Point point)
        {
            // Once there is a swept outline, points are checked against it; before that only the
            // current footprint is used.
            if (this.图形信息 == null)
            {
                if (this.圆角矩形 == null)
                {
                    return false;
                }
                else
                {
                    return this.圆角矩形.Contains(point);
                }
            }
            return this.图形信息.Contains(point);
        }

        public override void Move(in EraserTouchEventArgs eraserTouchEventArgs)
        {
            // Bounds are recomputed on the next request after every move, even when nothing else
            // changes.
            this._boundsCache = null;

            // The first move only records a footprint, because there is nothing yet to join it to.
            if (this.圆角矩形 == null)
            {
                this.圆角矩形 = Create圆角矩形(eraserTouchEventArgs);
            }
            else if (eraserTouchEventArgs.Position != this.圆角矩形.Position)
            {
                // A move to a new centre joins the old and new footprints into an outline that
                // replaces the previous one, so only the latest step is held. A move with an
                // unchanged Position rebuilds nothing, so a change of size or rotation alone is
                // not picked up.
                圆角矩形 a = this.圆角矩形;
                圆角矩形 b = Create圆角矩形(eraserTouchEventArgs);
                DebuggablePathInfo path = a.与另一圆角矩形相连(b);
                this.DrawCore(path);
                this.图形信息 = path;
                this.streamGeometry = null;
                this.圆角矩形 = b;
            }
        }

        private void DrawCore(DebuggablePathInfo path)
        {
        }

        protected override Rect GetCurrentBounds()
        {
            // Outline bounds take priority over the footprint's, and the result is cached until
            // the next Move.
            if (this._boundsCache == null)
            {
                if (this.图形信息 != null)
                {
                    this._boundsCache = this.图形信息.GetBounds();
                }
                else if (this.圆角矩形 != null)
                {
                    this._boundsCache = this.圆角矩形.GetBounds();
                }
                else
                {
                    // With nothing to measure, Rect.Empty is returned and nothing is cached.
                    return Rect.Empty;
                }
            }

            return this._boundsCache.Value;
        }

        private static 圆角矩形 Create圆角矩形(EraserTouchEventArgs eraserTouchEventArgs)
        {
            // Corner radius is 5 divided by SlideScaleX, so a scale of 2 gives 2.5. A scale of 0
            // gives an infinite radius, which the constructor rejects through its width check.
            return new 圆角矩形(
                eraserTouchEventArgs.Width,
                eraserTouchEventArgs.Height,
                5d / eraserTouchEventArgs.SlideScaleX,
                position: new Point(eraserTouchEventArgs.X, eraserTouchEventArgs.Y),
                angle: eraserTouchEventArgs.Rotation);
        }

        /// <summary>
        /// 获取橡皮擦的具体形状路径。
        /// </summary>
        protected override Geometry GetEraserGeometry()
        {
            // 检查源是否完好。
            if (this.图形信息 == null)
            {
                // Only the swept outline is drawn; a single footprint yields an empty geometry.
                return Geometry.Empty;
            }

            // 检查源是否缺缓存。
            if (this.streamGeometry == null)
            {
                // Built once per outline and reused until Move clears it. The using declaration
                // closes the context at the end of this block, before the geometry is returned.
                this.streamGeometry = new StreamGeometry { FillRule = FillRule.Nonzero };
                using StreamGeometryContext context = this.streamGeometry.Open();
                // The polygon figure is filled but left open, and its segments are not stroked.
                context.BeginFigure(this.图形信息.十二边形顶点[0], true, false);
                context.LineTo(this.图形信息.十二边形顶点[1], false, false);
                context.LineTo(this.图形信息.十二边形顶点[2], false, false);
                context.LineTo(this.图形信息.十二边形顶点[3], false, false);
                context.LineTo(this.图形信息.十二边形顶点[4], false, false);
                context.LineTo(this.图形信息.十二边形顶点[5], false, false);
                context.LineTo(this.图形信息.十二边形顶点[6], false, false);
                context.LineTo(this.图形信息.十二边形顶点[7], false, false);
                context.LineTo(this.图形信息.十二边形顶点[8], false, false);
                context.LineTo(this.图形信息.十二边形顶点[9], false, false);
                context.LineTo(this.图形信息.十二边形顶点[10], false, false);
                context.LineTo(this.图形信息.十二边形顶点[11], false, false);
                // The six corner circles wind the same way as the polygon so that the nonzero
                // fill keeps their overlap filled.
                Point[] 顶点 = this.图形信息.十二边形顶点;
                // Shoelace sum, twice the signed area, of the twelve vertices; its sign shows
                // which way the polygon winds.
                Double 面积 = 0;
                for (int i = 0; i < 顶点.Length; i++)
                {
                    Point p = 顶点[i];
                    Point q = 顶点[(i + 1) % 顶点.Length];
                    面积 += p.X * q.Y - q.X * p.Y;
                }
                SweepDirection 方向 = 面积 >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                Double r = this.图形信息.圆角半径;
                Size size = new Size(r, r);
                foreach (Point 圆心 in this.图形信息.补齐十二边形顶点空隙的六个圆的圆心)
                {
                    // Each circle is two half arcs from (x + r, y) to (x − r, y) and back; centre
                    // (10,10) with r = 2.5 runs between (12.5,10) and (7.5,10).
                    context.BeginFigure(new Point(圆心.X + r, 圆心.Y), true, true);
                    context.ArcTo(new Point(圆心.X - r, 圆心.Y), size, 0, false, 方向, false, false);
                    context.ArcTo(new Point(圆心.X + r, 圆心.Y), size, 0, false, 方向, false, false);
                }
            }

            return this.streamGeometry;
        }
    }
}
