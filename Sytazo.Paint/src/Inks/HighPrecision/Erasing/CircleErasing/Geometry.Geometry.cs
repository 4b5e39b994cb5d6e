/*
 * Builds the geometry of the circle eraser's sweep. 圆 is a circle with a bounding box, a
 * containment test and 求两圆轨迹线, which builds a 两圆轨迹 from this 圆 to another by placing two points on
 * each side and joining the four into a quadrilateral. 两圆轨迹 keeps both circles, the four points
 * and two 线段; its bounding box is the union of the circles' boxes, and it counts a point as inside
 * when either 圆 or the quadrilateral holds it. 线段 only stores two points.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing
{
    #region 两个圆和弧开弓的图形轨迹，用于确定圆形橡皮擦的轨迹图形

    internal class 两圆轨迹
    {
        #region 构造器和字段

        private readonly 圆 _圆1;
        private readonly 圆 _圆2;
        private readonly 线段 _线段1;
        private readonly 线段 _线段2;
        private readonly Point[] _四边形的点集;

        /// <param name="圆1">第一个圆</param>
        /// <param name="圆2">第二个圆</param>
        /// <param name="线段1"><i>AB</i>类型的线段</param>
        /// <param name="线段2"><i>CD</i>类型的线段</param>
        /// <param name="四边形的点集">四边形的点集</param>
        public 两圆轨迹(圆 圆1, 圆 圆2, 线段 线段1, 线段 线段2, Point[] 四边形的点集)
        {
            this._圆1 = 圆1;
            this._圆2 = 圆2;
            this._线段1 = 线段1;
            this._线段2 = 线段2;

            // An array of any length other than 4 makes the constructor throw ArgumentException.
            if (四边形的点集.Length != 4)
            {
                throw new ArgumentException("此点集不能表示四边形");
            }

            this._四边形的点集 = 四边形的点集;
        }

        #endregion

        /// <summary>
        /// 第一个圆
        /// </summary>
        public 圆 圆1
        {
            get { return _圆1; }
        }

        /// <summary>
        /// 第二个圆
        /// </summary>
        public 圆 圆2
        {
            get { return _圆2; }
        }

        /// <summary>
        /// <i>AB</i>类型的线段
        /// </summary>
        public 线段 线段1
        {
            get { return _线段1; }
        }

        /// <summary>
        /// <i>CD</i>类型的线段
        /// </summary>
        public 线段 线段2
        {
            get { return _线段2; }
        }

        /// <summary>
        /// 四边形的点集
        /// </summary>
        public Point[] 四边形的点集
        {
            get { return _四边形的点集; }
        }

        #region 实现定位功能

        /// <summary>
        /// 获取能包围此轨迹的最小矩形包围
        /// </summary>
        public Rect GetBounds()
        {
            Rect result = 圆1.Bounds;
            // Rect is a struct, so Union changes only this local copy, which becomes the result.
            result.Union(圆2.Bounds);
            return result;
        }

        /// <summary>
        /// 判断一个点是否在内部
        /// </summary>
        public bool Contains(Point point)
        {
            // The circles are tested first; Geometry2DHelper's convex-polygon test runs only if
            // neither holds the point, and it gets the four points in the order A, B, C, D.
            if (圆1.Contains(point))
            {
                return true;
            }
            else if (圆2.Contains(point))
            {
                return true;
            }
            else if (Geometry2DHelper.求点是否在任意凸多边形内部算法(point, 四边形的点集))
            {
                return true;
            }

            return false;
        }

        #endregion
    }

    /// <summary>
    /// 圆
    /// </summary>
    internal class 圆
    {
        #region 构造器和字段

        private readonly Point _圆心;
        private readonly double _半径;

        /// <param name="圆心">圆心的位置</param>
        /// <param name="半径">半径的大小</param>
        public 圆(Point 圆心, double 半径)
        {
            this._圆心 = 圆心;
            this._半径 = 半径;
        }

        #endregion

        public Point 圆心
        {
            get { return _圆心; }
        }

        public double 半径
        {
            get { return _半径; }
        }

        public Rect Bounds
        {
            get
            {
                var c = 圆心;
                var r = 半径;
                // For example, center (10, 20) with radius 5 gives a box at (5, 15) of size 10×10.
                return new Rect(new Point(c.X - r, c.Y - r), new Size(r * 2, r * 2));
            }
        }

        /// <summary>
        /// 判断一个点是否在圆上
        /// </summary>
        public bool Contains(Point point)
        {
            // Compares squared lengths, so no square root is needed; points exactly on the circle
            // count as inside.
            double r2 = 半径 * 半径;
            var v = point - 圆心;
            return v.LengthSquared <= r2;
        }

        #region 增/改功能

        /// <summary>
        /// 求两圆轨迹线
        /// </summary>
        /// <param name="另一个圆"></param>
        /// <returns>轨迹</returns>
        public 两圆轨迹 求两圆轨迹线(圆 另一个圆)
        {
            #region 本方的临时变量，用于辅助

            Point 圆心1 = 圆心;
            Point 圆心2 = 另一个圆.圆心;

            double r1 = 半径;
            double r2 = 另一个圆.半径;

            #endregion

            #region 辅助量们

            // Vector from 圆心2 to 圆心1; the GetCos and GetSin of it set the offset (r·cos, −r·sin)
            // used for every corner.
            Vector v将圆心2到圆心1的矢量 = 圆心1 - 圆心2;
            double cos = v将圆心2到圆心1的矢量.GetCos();
            double sin = v将圆心2到圆心1的矢量.GetSin();

            #endregion

            #region 结果量们

            // A and B sit at 圆心1 plus and minus r1·(cos, −sin), and C and D at 圆心2 minus and plus
            // r2·(cos, −sin). So A and D are on one side, B and C on the other, and A, B, C, D
            // goes around the quadrilateral. For example, 圆心1 (10, 0), r1 5, cos 0 and sin 1 give
            // A (10, −5) and B (10, 5).
            double x1A = 圆心1.X + r1 * cos;
            double y1A = 圆心1.Y - r1 * sin;

            double x1B = 圆心1.X - r1 * cos;
            double y1B = 圆心1.Y + r1 * sin;

            double x2C = 圆心2.X - r2 * cos;
            double y2C = 圆心2.Y + r2 * sin;

            double x2D = 圆心2.X + r2 * cos;
            double y2D = 圆心2.Y - r2 * sin;

            #endregion

            #region 返回的结果量

            Point A = new Point(x1A, y1A);
            Point B = new Point(x1B, y1B);
            Point C = new Point(x2C, y2C);
            Point D = new Point(x2D, y2D);

            // The first 线段 joins A and D and the second joins B and C: the two sides that run
            // between the circles.
            线段 线段AC = new 线段(A, D);
            线段 线段BC = new 线段(B, C);


            // The result refers to this 圆 and to 另一个圆 themselves.
            return new 两圆轨迹(this, 另一个圆, 线段AC, 线段BC, new Point[] { A, B, C, D });

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// 线段
    /// </summary>
    internal class 线段
    {
        private readonly Point _a;
        private readonly Point _b;

        /// <summary>
        /// 构造器
        /// </summary>
        public 线段(Point A, Point B)
        {
            this._a = A;
            this._b = B;
        }

        /// <summary>
        /// 第一个点的位置
        /// </summary>
        public Point A
        {
            get { return _a; }
        }

        /// <summary>
        /// 第二个点的位置
        /// </summary>
        public Point B
        {
            get { return _b; }
        }
    }

    #endregion
}
