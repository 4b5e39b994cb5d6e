/*
 * Builds a star with StarCount tips as 2N KeyPoints that alternate outer tips (even indices) and
 * inner corners (odd indices) around centre (75,75) with radius 75. One control point, the last
 * inner corner, is dragged along its own ray from the centre. Every other inner corner moves the
 * same fraction toward the centre or toward the straight edge between its neighbouring tips, so
 * the star thins or fattens evenly while the tips stay put. Changing StarCount regenerates the
 * default points, and save info stores the control point as a size ratio plus the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = Sytazo.Storage.Standard.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    ///  星星，可以指定顶点数，逻辑：创建一个完整的星星
    ///  首先创建2N个点，然后正顶点和负顶点分别在同一半径上计算其它顶点，
    ///  然后根据切线算法，只需要计算出一个 ControlPoint 即可以求出另外两个 ControlPoint 来呈现星星
    ///  然后针对形状资源来反转计算出所有点 KeyPoints
    /// </summary>
    public class StarShape : ShapeBase
    {
        /// <summary>
        /// Serves as both the centre coordinate and the radius, so the default tips lie within a
        /// 150-unit square.
        /// </summary>
        private const int WIDTH_HEIGHT = 75;
        /// <summary>
        /// Defaults to 5; the validate callback rejects values below 5, which makes WPF throw
        /// ArgumentException on assignment.
        /// </summary>
        public static readonly DependencyProperty StarCountProperty =
            DependencyProperty.Register("StarCount", typeof(int), typeof(StarShape),
                new PropertyMetadata(5, StarCountChanged), StarCountChangedCallback);

        public int StarCount
        {
            get => (int)GetValue(StarCountProperty);
            set => SetValue(StarCountProperty, value);
        }

        private static bool StarCountChangedCallback(object value)
        {
            return (int)value >= 5;
        }

        private static void StarCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not StarShape star)
            {
                return;
            }

            star.StarCount = (int)e.NewValue;
            // A change of count rebuilds the points from scratch, discarding earlier control-point
            // edits.
            star.CreateStarPoints(new Point(WIDTH_HEIGHT, WIDTH_HEIGHT), WIDTH_HEIGHT);
        }

        public StarShape()
        {
            CreateStarPoints(new Point(WIDTH_HEIGHT, WIDTH_HEIGHT), WIDTH_HEIGHT);
        }

        /// <summary>
        /// With a 150×150 size, the editor is 50 wide and sits 25 below the top.
        /// </summary>
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // 文本编辑器的位置
            return new TextEditorLocationInfoSetResult()
            {
                Width = size.Width / 3,
                Margin = new Thickness(0, size.Height / 6, 0, 0),
                ContainerMargin = new Thickness()
            };
        }

        /// <summary>
        ///  创建星星的点坐标集，第一个点为默认点，这个顶点与原点的连线和垂线的夹角是确定的
        ///  此外，负顶点也是根据夹角和半径得出的
        /// </summary>
        /// <param name="center">中心点坐标</param>
        /// <param name="radius">半径</param>
        private void CreateStarPoints(Point center, int radius)
        {
            // 星星的顶点和非顶点总数
            var pts = new Point[StarCount * 2];
            // 默认的星星顶点位置
            pts[0] = new Point(center.X, center.Y - radius);
            // 默认的星星非顶点位置
            pts[1] = RotateTheta(pts[0], center, 180.0 / StarCount);
            //求与第一个端点同半径的第三个点，两点组成了内凹点
            var numR = (radius * Math.Sin(Math.PI / 10)) / Math.Sin((Math.PI * 126) / 180);
            // pts[1] was rotated half a step (36° for five tips) from the top tip; scaling its
            // offset from the centre here pulls it onto radius numR along the same ray.
            pts[1].X = center.X + numR * (pts[1].X - center.X) / radius;
            pts[1].Y = center.Y + numR * (pts[1].Y - center.Y) / radius;
            // Each step rotates the previous tip and corner by 360/N, so the indices alternate
            // tip, corner all the way round.
            for (var i = 1; i < StarCount; i++)
            {
                pts[2 * i] = RotateTheta(pts[2 * (i - 1)], center, 360.0 / StarCount);
                pts[2 * i + 1] = RotateTheta(pts[2 * i - 1], center, 360.0 / StarCount);
            }

            // 放大凹点，让星尖尖更尖
            for (var i = 1; i <= StarCount; i++)
            {
                // Covers every odd index from 1 to 2N−1, including the last corner that later
                // serves as the control point.
                var oldVector = pts[2 * i - 1] - center;
                oldVector *= 1.2;
                pts[2 * i - 1] = oldVector + center;
            }
            KeyPoints = new PointCollection(pts.ToList());
        }

        /// <summary>
        ///  根据逆时针旋转矩阵求得一个顶点绕中心点旋转到下一个顶点位置
        /// </summary>
        /// <param name="pt">起始点坐标</param>
        /// <param name="center">中心点坐标</param>
        /// <param name="theta">当前角度</param>
        /// <returns>计算后坐标</returns>
        private Point RotateTheta(Point pt, Point center, double theta)
        {
            // Applies the rotation matrix in WPF's y-down space, so positive angles turn clockwise
            // on screen: (75,0) about (75,75) by 90° lands at (150,75).
            var x = center.X + (pt.X - center.X) * Math.Cos(theta * Math.PI / 180) -
                    (pt.Y - center.Y) * Math.Sin(theta * Math.PI / 180);
            var y = center.Y + (pt.X - center.X) * Math.Sin(theta * Math.PI / 180) +
                    (pt.Y - center.Y) * Math.Cos(theta * Math.PI / 180);
            return new Point(x, y);
        }

        protected override void ClearAndSetControlPoints()
        {
            // Keyed by KeyPoint index 2N−1; that corner sits 180/N degrees short of a full turn
            // from the top tip, above and just left of the centre.
            ControlPoints.Clear();
            // 控制点在第一个最下方的角上
            ControlPoints.Add(StarCount * 2 - 1, KeyPoints.Last());
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            var center = new Point(Size.Width / 2, Size.Height / 2);
            // The result is where the last corner's ray meets the straight edge between its
            // neighbouring tips, the flattest the corner can be.
            var line = GetEndPoint(center, KeyPoints.Last(), KeyPoints[KeyPoints.Count - 2], KeyPoints[0]);

            var minY = line.Y;
            // y is clamped between that edge point and just above the centre, and x is then taken
            // on the same ray from the centre, so the control point only slides inward or outward.
            var maxY = Size.Height / 2 - 0.5;

            var y = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, minY, maxY);

            var design_vector = center - KeyPoints.Last();
            var x = center.X - (center.Y - y) / design_vector.Y * design_vector.X;

            var controlPoint = new Point(x, y);
            var result = GetAllPointsByControlPoint(controlPoint);
            KeyPoints = result;
        }

        /// <summary>
        ///  根据控制点坐标的绘制类型计算所有其它控制点
        /// </summary>
        /// <param name="controlPoint">控制点，等于关键点的最后一个点</param>
        private PointCollection GetAllPointsByControlPoint(Point controlPoint)
        {
            var center = new Point(Size.Width / 2, Size.Height / 2);
            var line = GetEndPoint(center, KeyPoints.Last(), KeyPoints[KeyPoints.Count - 2], KeyPoints[0]);
            Vector deta;
            double distanceScale;
            // 如果控制点在最后一个点右侧，才算是逆时针旋转并取距离比值，否则按照顺时针旋转并取距离比
            var clockWise = controlPoint.X > KeyPoints.Last().X;
            if (clockWise)
            {
                // Inward: the scale is the fraction of the way to the centre; a corner 30 from the
                // centre dragged 15 inward gives 0.5.
                distanceScale = Math.Abs((center - KeyPoints.Last()).Length) > 0.001
                    ? (controlPoint - KeyPoints.Last()).Length / (center - KeyPoints.Last()).Length
                    : 0;
            }
            else
            {
                // Outward: the scale is the fraction of the way from the corner to its edge point.
                distanceScale = Math.Abs((KeyPoints.Last() - line).Length) > 0.001
                    ? (controlPoint - KeyPoints.Last()).Length / (KeyPoints.Last() - line).Length
                    : 0;
            }

            // Works on a copy; KeyPoints change only when the caller assigns the result.
            var result = KeyPoints.CloneCurrentValue();
            // 一共有 StarCount * 2 个点，除去第0个和最后一个之外还有 StarCount * 2 -2 个点
            // 奇数的点为1，3，5，7，在顺时针和逆时针方向上都需要指定差值减去比例后的线段差值

            // 最后一个点不需要修正，当前传参就是需要修正的最后一个点

            for (var j = 0; j < StarCount - 1; j++)
            {
                // 要修正的是2*j+1等于 1，3，5的点
                if (clockWise)
                {
                    // Dividing by 1/scale multiplies by the scale: with 0.5, each corner ends
                    // halfway to the centre; scales at or below 0.001 leave the corners unchanged.
                    deta = center - result[2 * j + 1];
                    // 当距离比值趋于0时，规定修正向量为0，表示按照同一角度从中心逆时针旋转，充分保证比例不一致时情况也一样
                    var delta2 = Math.Abs(distanceScale) > 0.001
                        ? Vector.Divide(deta, 1 / distanceScale)
                        : new Vector(0, 0);
                    result[2 * j + 1] = new Point(result[2 * j + 1].X + delta2.X, result[2 * j + 1].Y + delta2.Y);
                    continue;
                }

                // Each corner uses its own neighbouring tips 2j and 2j+2 to find its edge point,
                // then moves the same fraction toward it.
                deta = GetEndPoint(center, result[2 * j + 1], result[2 * j], result[2 * j + 2]) - result[2 * j + 1];
                var deta2 = Math.Abs(distanceScale) > 0.001
                    ? Vector.Divide(deta, 1 / distanceScale)
                    : new Vector(0, 0);
                result[2 * j + 1] = new Point(result[2 * j + 1].X + deta2.X, result[2 * j + 1].Y + deta2.Y);
            }

            result[result.Count - 1] = controlPoint;
            return result;
        }

        /// <summary>
        ///  根据角度关系和比例关系求第三个点的坐标
        /// </summary>
        /// <param name="center">中心点</param>
        /// <param name="p2">要修正的点</param>
        /// <param name="p3">不变的修正点前一个点</param>
        /// <param name="p4">不变的修正点后一个点</param>
        /// <returns></returns>
        private Point GetEndPoint(Point center, Point p2, Point p3, Point p4)
        {
            // 底边
            var bottomLine = center - p3;
            // 修正的边
            var renewLine = p4 - p3;
            // beta is the angle at p3 between the edge p3→p4 and the line to the centre, so
            // bottomHeight is the centre's distance from that edge.
            var beta = Vector.AngleBetween(renewLine, bottomLine);
            var bottomHeight = bottomLine.Length * Math.Sin(beta * Math.PI / 180);

            var line = p2 - center;
            var alpha = Vector.AngleBetween(line, renewLine);
            // Dividing that distance by the sine of the angle between the ray and the edge gives
            // how far along the ray from the centre through p2 the edge is crossed; the method
            // returns that crossing point.
            var length = bottomHeight / Math.Sin(alpha * Math.PI / 180);
            line.Normalize();
            return center + length * line;
        }

        public override Geometry GetGeometrySaveInfo()
        {
            // Reads ControlPoints at index 2N−1, so ClearAndSetControlPoints must have run; the
            // point is stored as a fraction of Size, and adjust 1 keeps the count in ScaleX.
            return new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo
                        { Id = "0", ScaleX = ControlPoints[StarCount * 2 - 1].X / Size.Width, ScaleY = ControlPoints[StarCount * 2 - 1].Y / Size.Height },
                    new AdjustSaveInfo { Id = "1", ScaleX = StarCount }
                }
            };
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
            if (adjusts == null)
            {
                return;
            }

            // v11.0.19 兼容A点个数为全局参数的情况
            if (adjusts.Count == 1)
            {
                // A lone adjust is read as a count when its ScaleX is 5 or more, and otherwise as
                // a control-point ratio.
                if (Convert.ToInt32(adjusts[0].ScaleX) >= 5)
                {
                    StarCount = (int)adjusts[0].ScaleX;
                }
                else
                {
                    SetPoints(adjusts[0].ScaleX, adjusts[0].ScaleY);
                }
                return;
            }
            if (adjusts.Count > 1)
            {
                // The count is set first so that, when it differs, the change callback rebuilds a
                // star with that many tips before the control point deforms it; a count below 5
                // throws.
                StarCount = (int)adjusts[1].ScaleX;
                SetPoints(adjusts[0].ScaleX, adjusts[0].ScaleY);
            }
        }

        private void SetPoints(double scaleX, double scaleY)
        {
            // The ratios are multiplied by the current Size, so Size must already be set before
            // restoring.
            var controlPoint = new Point(Size.Width * scaleX, Size.Height * scaleY);
            var result = GetAllPointsByControlPoint(controlPoint);
            KeyPoints = result;
        }
    }
}
