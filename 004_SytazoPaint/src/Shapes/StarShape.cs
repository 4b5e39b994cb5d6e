/*
 * Draws a star polygon whose point count is a dependency property, five by default and never below
 * five. The outline alternates outer tips and inner corners, found by rotating points about a
 * fixed center. A change to the count rebuilds the points and runs the usual key point refresh.
 * Text gets a third of the width and is pushed down by a sixth of the height.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 五角星
    /// </summary>
    internal sealed class StarShape : ShapeBase
    {
        public StarShape()
        {
            CreateStarPoints(new Point(75, 75), 75);

            RefreshKeyPoints();
        }

        public int StarCount
        {
            get => (int)GetValue(StarCountProperty);

            set => SetValue(StarCountProperty, value);
        }

        public static readonly DependencyProperty StarCountProperty =
                DependencyProperty.Register("StarCount", typeof(int), typeof(StarShape),
                                            new PropertyMetadata(5, StarCountChanged), StarCountChangedCallback);

        private static bool StarCountChangedCallback(object value)
        {
            // Values below 5 fail validation, so SetValue throws instead of storing them.
            return (int)value >= 5;
        }

        private static void StarCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var star = d as StarShape;
            if (star == null) return;
            star.StarCount = (int)e.NewValue;
            star.CreateStarPoints(new Point(75, 75), 75);
            star.RefreshKeyPoints();
        }

        /// <summary>
        /// 根据参数 center 和 radius 生成五角星的keypoints.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        private void CreateStarPoints(Point center, int radius)
        {
            // Even indexes hold outer tips and odd indexes hold inner corners, 2 × StarCount
            // points in all, e.g. 10 for the default.
            var pt = new Point[StarCount * 2];

            pt[0] = new Point(center.X, center.Y - radius);
            pt[1] = RotateTheta(pt[0], center, 180d / StarCount);

            // This is the inner radius of the first corner. For radius 75 it is 75 × sin 18° / sin
            // 126° ≈ 28.6, widened later by 1.2 to ≈ 34.4.
            var dis = radius * System.Math.Sin(System.Math.PI / 10) / System.Math.Sin(System.Math.PI * 7 / 10);
            pt[1].X = center.X + dis * (pt[1].X - center.X) / radius;
            pt[1].Y = center.Y + dis * (pt[1].Y - center.Y) / radius;

            // Each tip and each corner is the one before it turned a further 360 / StarCount
            // degrees, which is 72° for five.
            for (var i = 1; i < StarCount; i++)
            {
                pt[2 * i] = RotateTheta(pt[2 * (i - 1)], center, 360d / StarCount);
                pt[2 * i + 1] = RotateTheta(pt[2 * i - 1], center, 360d / StarCount);
            }
            for (var i = 1; i <= StarCount; i++)
            {
                var v = pt[2 * i - 1] - center;
                v *= 1.2;
                pt[2 * i - 1] = v + center;
            }

            // Assigning the property runs the refresh, which shifts the star so its box starts at
            // the origin; the given center is not kept.
            KeyPoints = new PointCollection(pt.ToList());
        }

        private Point RotateTheta(Point pt, Point center, double theta)
        {
            // This rotates about center by theta degrees; with screen y pointing down, the turn is
            // clockwise.
            var x = center.X + (pt.X - center.X) * System.Math.Cos(theta * System.Math.PI / 180) -
                    (pt.Y - center.Y) * System.Math.Sin(theta * System.Math.PI / 180);
            var y = center.Y + (pt.X - center.X) * System.Math.Sin(theta * System.Math.PI / 180) +
                    (pt.Y - center.Y) * System.Math.Cos(theta * System.Math.PI / 180);
            return new Point(x, y);
        }

        /// <summary>
        /// 设置文本定位信息
        /// </summary>
        protected override void SetTextLocationInfo()
        {
            // 中心决定文本大小
            TextLocationInfo.Width = Size.Width * 0.3333333333333333;

            // For example, a height of 120 gives a top margin of 20.
            TextLocationInfo.Margin = new Thickness(0, Size.Height * 0.16666666666666666, 0, 0);
        }
    }
}
