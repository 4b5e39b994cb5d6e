using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    public static class PointExtensions
    {
        /// <summary>
        /// 获得两点的中心点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static Point CalcCenterPoint(Point point1, Point point2)
        {
            return new Point((point1.X + point2.X) / 2.0, (point1.Y + point2.Y) / 2.0);
        }

        /// <summary>
        /// 获取两点中心垂直的指定长度的点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Point CalcCenterVerticalPoint(Point point1, Point point2, double length)
        {
            var v = point2 - point1;
            var p = CalcCenterPoint(point1, point2);
            var v2 = (Vector)new Point(v.Y, -v.X);
            v2.Normalize();
            return p + v2 * length;
        }

        /// <summary>
        /// 获取两点中心垂直的指定长度的点（结果坐标为整型）
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Point CalcCenterVerticalIntegerPoint(Point point1, Point point2, double length)
        {
            return IntegerPoint(CalcCenterVerticalPoint(point1, point2, length));
        }

        /// <summary>
        /// 获取两点终点位置垂直的指定长度的点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Point CalcEndVerticalPoint(Point point1, Point point2, double length)
        {
            var v = point2 - point1;
            var v2 = (Vector)new Point(v.Y, -v.X);
            v2.Normalize();
            return point2 + v2 * length;
        }

        /// <summary>
        /// 获取两点终点位置垂直的指定长度的点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Point CalcEndVerticalIntegerPoint(Point point1, Point point2, double length)
        {
            return IntegerPoint(CalcEndVerticalPoint(point1, point2, length));
        }


        /// <summary>
        /// 返回两点中末端点的垂直边沿左右距离边沿指定长度的两个点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Point[] CalcEndSidePoints(Point point1, Point point2, double width)
        {
            var v = point2 - point1;
            var v2 = (Vector)new Point(v.Y, -v.X);
            v2.Normalize();
            return new Point[2] { point2 + v2 * width, point2 - v2 * width };
        }

        /// <summary>
        /// 返回两点中末端点的垂直边沿左右距离边沿指定长度的两个点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Point[] CalcEndSideIntegerPoints(Point point1, Point point2, double width)
        {
            var r = CalcEndSidePoints(point1, point2, width);
            return new Point[2] { IntegerPoint(r[0]), IntegerPoint(r[1]) };
        }

        /// <summary>
        /// 返回两点垂直边沿往上指定距离的两个点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Point[] CalcBothUpPoints(Point point1, Point point2, double height)
        {
            var v = point2 - point1;
            var v2 = (Vector)new Point(v.Y, -v.X);
            v2.Normalize();
            return new Point[2] { point1 + v2 * height, point2 + v2 * height };
        }

        /// <summary>
        /// 返回两点垂直边沿往上指定距离的两个点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Point[] CalcBothUpIntegerPoints(Point point1, Point point2, double height)
        {
            var r = CalcBothUpPoints(point1, point2, height);
            return new Point[2] { IntegerPoint(r[0]), IntegerPoint(r[1]) };
        }

        /// <summary>
        /// 生成一个封闭的区域的路径
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static PathGeometry GeneratePathGeometry(IList<Point> points)
        {
            //开始点
            var first = new PathFigure { StartPoint = points[0], IsClosed = true };

            foreach (var point in points.Skip(1))
            {
                first.Segments.Add(new LineSegment { Point = point });
            }

            return new PathGeometry(new[] { first });
        }

        /// <summary>
        /// 只保留点的整数值
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Point IntegerPoint(Point point)
        {
            return new Point((int)point.X, (int)point.Y);
        }
    }
}
