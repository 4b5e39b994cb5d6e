/*
 * Represents a straight line a x + b y + c = 0 in normalized form. Every constructor goes through
 * SetAbc, which divides by b so that B is 1, or, when b is near zero, divides by a so that A is 1.
 * The field _a holds A minus 1 and the A property adds 1 back, so a default Line reads as A = 1, B
 * = 0, C = 0, the line x = 0. Thanks to this normalization, the parallel test, intersection,
 * perpendicular and ToString read A, B and C directly. Tolerance checks use 1E-5, while Equals
 * compares exactly.
 */
using System;
using System.Windows;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 线性方程。
    /// </summary>
    /// <remarks>相关类型的计算使用了 <see cref="Point"/> 和 <see cref="Rect"/>，这两个类型在非 Windows 的运行环境的 CLR 中不存在，因此这些类型都无法实现跨平台。这些类型也掺杂了视图，因此不应放在 Sytazo.Core 中实现。</remarks>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public struct Line
    {
        #region public Line(Point p1, Point p2)

        /// <summary>
        /// 获取线性方程实例。
        /// </summary>
        /// <remarks>构造函数的参数中的两个点是不同的两个点。</remarks>
        public Line(Point p1, Point p2)
        {
            #region 异常处理
            // 如果两个点相同。
            if ( Nearly.Equals(p1, p2, 1E-5) )
                throw new ArgumentException("p1和p2必须是不同点。", "p1");
            #endregion

            // Equal Y sets the horizontal form 0, 1, -y. Execution then continues, and unless X is
            // also equal, the general formula below overwrites it with matching values, since (x1
            // y - x2 y) / (x2 - x1) = -y.
            if ( Nearly.Equals(p1.Y, p2.Y, 1E-5) ) // Y值相等
            {
                SetAbc(out _a, out _b, out _c, 0, 1, -p1.Y);
            }
            // Equal X means a vertical line x = p1.X, so it must return before the general formula
            // divides by p2.X - p1.X.
            if ( Nearly.Equals(p1.X, p2.X, 1E-5) ) // X值相等
            {
                SetAbc(out _a, out _b, out _c, 1, 0, -p1.X);
                return;
            }
            // 至少高中以上的数学知识可以得到，
            // 两点式(x-x1)/(x2-x1)=(y-y1)/(y2-y1)可推导得出
            // a=y1-y2;b=x2-x1;c=x1y2-x2y1
            {
                // The two-point coefficients are already divided by b = x2 - x1, so b is passed as
                // 1. Example: (0, 0) and (2, 2) give a = (0 - 2) / 2 = -1, b = 1, c = 0, the line
                // y = x.
                SetAbc(out _a, out _b, out _c, (p1.Y - p2.Y) / (p2.X - p1.X), 1, (p1.X * p2.Y - p2.X * p1.Y) / (p2.X - p1.X));
            }
        }

        #endregion public Line(Point p1, Point p2)

        #region public Line(double a, double b, double c)

        /// <summary>
        /// 获取线性方程实例。
        /// </summary>
        /// <remarks>参数 <paramref name="a" /> 和 <paramref name="b" /> 不能同时为0。</remarks>
        /// <exception cref="ArgumentException"> 参数 <paramref name="a" /> 和 <paramref name="b" /> 同时为0。 </exception>
        public Line(double a, double b, double c)
        {
            #region 异常处理

            if ( Nearly.Equals(a, 0, 1E-5) && Nearly.Equals(b, 0, 1E-5) )
                throw new ArgumentException("a和b不能同时为0。", "a");
            #endregion

            // SetAbc rescales the input: Line(2, 4, 6) stores A = 0.5, B = 1, C = 1.5, so B and C
            // read back differently from the arguments.
            SetAbc(out _a, out _b, out _c, a, b, c);
        }

        #endregion public Line(double a, double b, double c)

        #region public bool Contains(Point point)

        /// <summary>
        /// 获取一个点是否位于当前线性方程所表达的数学图形上的逻辑值。
        /// </summary>
        public bool Contains(Point point)
        {
            // With B = 1 the residual A x + y + C is the point's vertical offset from the line; in
            // the vertical form it is the horizontal offset. Either must stay below 1E-5.
            return Nearly.Equals(A * point.X + B * point.Y + C, 0, 1E-5);
        }

        #endregion public bool Contains(Point point)

        #region _a,_b,_c

        private readonly double _a;
        private readonly double _b;
        private readonly double _c;

        #endregion _a,_b,_c

        #region public double A

        /// <summary>
        /// 获取二元一次方程的x的系数。
        /// </summary>
        public double A
        {
            get { return _a + 1; }
        }

        #endregion public double A

        #region public double B

        /// <summary>
        /// 获取二元一次方程的y的系数。
        /// </summary>
        public double B
        {
            get { return _b; }
        }

        #endregion public double B

        #region public double C

        /// <summary>
        /// 获取二元一次方程的常量。
        /// </summary>
        public double C
        {
            get { return _c; }
        }

        #endregion public double C

        #region public double InclinationAngle

        /// <summary>
        /// 获取以度为度量且包含方向的倾斜角度值。
        /// </summary>
        public double InclinationAngle
        {
            get
            {
                // The slope is -A / B. For a vertical line B is 0, the division gives negative
                // infinity and Atan returns -PI/2, that is, -90 degrees. Example: y = x has A =
                // -1, B = 1, giving Atan(1) = 45.
                double inclinationAngle = Geometry2D.AngleInRadiansToDegrees(Math.Atan(-A / B));

                // Negative angles are shifted by 180 so the result lies in [0, 180): the vertical
                // case becomes 90, and a slope of -1 gives -45 + 180 = 135.
                if ( inclinationAngle < 0 )
                {
                    inclinationAngle = inclinationAngle + 180;
                }

                return inclinationAngle;
            }
        }

        #endregion public double InclinationAngle

        #region public static Point? Intersect(Line line1, Line line2)

        /// <summary>
        /// 求两线性方程的交点。如果没有交点，则返回null。
        /// </summary>
        /// <param name="line1">第一条线性方程。</param>
        /// <param name="line2">第二条线性方程。</param>
        /// <returns>交点。不存在交点则为null。</returns>
        public static Point? Intersect(Line line1, Line line2)
        {
            if ( AreParallel(line1, line2) ) // 两条线平行。
            {
                return null;
            }

            double x, y;

            // Cramer's rule on the two equations. Example: y = x (A = -1, B = 1, C = 0) and x = 2
            // (A = 1, B = 0, C = -2) give x = (2 + 0) / (1 - 0) = 2 and y = (2 - 0) / 1 = 2.
            x = (-line1.B * line2.C + line2.B * line1.C) / (line2.A * line1.B - line1.A * line2.B);
            y = (line1.A * line2.C - line2.A * line1.C) / (line2.A * line1.B - line1.A * line2.B);

            return new Point(x, y);
        }

        #endregion public static Point? Intersect(Line line1, Line line2)

        #region public static bool AreParallel(Line line1, Line line2)

        /// <summary>
        /// 获取两线性方程是否平行的逻辑值。
        /// </summary>
        /// <param name="line1">第一条线性方程。</param>
        /// <param name="line2">第二条线性方程。</param>
        /// <returns><paramref name="line1"/> 与 <paramref name="line2"/> 平行时返回true；否则返回false。</returns>
        public static bool AreParallel(Line line1, Line line2)
        {
            // After normalization, equal A and B within 1E-5 means equal direction. C is ignored,
            // so coincident lines also count as parallel, and Intersect returns null for them.
            return Nearly.Equals(line1.A, line2.A, 1E-5) && Nearly.Equals(line1.B, line2.B, 1E-5);
        }

        #endregion public static bool AreParallel(Line line1, Line line2)

        #region public static Line Perpendicular(Line line, Point point)

        /// <summary>
        /// 获取通过某一点且垂直指定线性方程的另一线性方程。
        /// </summary>
        /// <param name="line">垂线经过的线性方程。</param>
        /// <param name="point">垂线经过的点。</param>
        /// <returns>垂线。</returns>
        public static Line Perpendicular(Line line, Point point)
        {
            double a, b, c;

            // A near 0 is a horizontal line y = -C, whose perpendicular through the point is the
            // vertical line x = point.X. The next branch handles the vertical case the other way
            // round.
            if ( Nearly.Equals(line.A, 0, 1E-5) )
            {
                a = 1;
                b = 0;
                c = -point.X;
            }
            else if ( Nearly.Equals(line.B, 0, 1E-5) )
            {
                a = 0;
                b = 1;
                c = -point.Y;
            }
            else
            {
                // The line's slope is -A here (B is 1), so the perpendicular slope is 1 / A and a
                // = -1 / A; c = X / A - Y makes the point satisfy the equation. Example: y = x (A
                // = -1) through (1, 3) gives a = 1, c = -4, that is, y = -x + 4.
                a = -line.B / line.A;
                b = 1;
                c = point.X / line.A - point.Y;
            }

            return new Line(a, b, c);
        }

        #endregion public static Line Perpendicular(Line line, Point point)

        #region public static Point Foot(Line line, Point point)

        /// <summary>
        /// 求通过某一点且垂直于指定方程的垂线，垂线与指定线性方程的相交点（垂足点）。
        /// </summary>
        /// <param name="line">垂线经过的方程线。</param>
        /// <param name="point">垂线经过的点。</param>
        public static Point Foot(Line line, Point point)
        {
            Line perpendicular = Perpendicular(line, point);

            // The foot is where the line crosses its perpendicular through point. Value throws
            // InvalidOperationException if Intersect returned null.
            return (Intersect(line, perpendicular).Value);
        }

        #endregion public static Point Foot(Line line, Point point)

        #region public static double AngleBetween(Line line1, Line line2)

        /// <summary>
        /// 指定线性方程在二维空间中的夹角。
        /// </summary>
        /// <param name="line1">两条线性方程中的一条。</param>
        /// <param name="line2">两条线性方程中的一条。</param>
        /// <returns>以度为度量的角度值。</returns>
        public static double AngleBetween(Line line1, Line line2)
        {
            // Both inclination angles lie in [0, 180), and the difference is not folded to 90 or
            // less. Example: slopes at 10 and 170 degrees give 160, and y = x (45) with y = -x
            // (135) gives 90.
            return Math.Abs(line1.InclinationAngle - line2.InclinationAngle);
        }

        #endregion public static double AngleBetween(Line line1, Line line2)

        #region public static double DistanceBetween(Line line, Point point)

        /// <summary>
        /// 获得点到指定线性方程的距离。
        /// </summary>
        public static double DistanceBetween(Line line, Point point)
        {
            return (point - Foot(line, point)).Length;
        }

        #endregion public static double DistanceBetween(Line line, Point point)

        #region public override string ToString()

        /// <summary>
        /// 输出当前线性方程的字符串表现形式。
        /// </summary>
        public override string ToString()
        {
            // A near 0 means y = -C (B is 1), and B near 0 means x = -C (A is 1), so only C is
            // printed in these forms.
            if ( Nearly.Equals(A, 0, 1E-5) )
            {
                return string.Format("y={0:0.##}", -C);
            }
            else if ( Nearly.Equals(B, 0, 1E-5) )
            {
                return string.Format("x={0:0.##}", -C);
            }
            else
            {
                string ofConstantFormat;

                // The constant is printed as -C with an explicit sign: C = 3 gives "-3", C = -3
                // gives "+3", and C near 0 is left out.
                if ( Nearly.Equals(C, 0, 1E-5) )
                {
                    ofConstantFormat = string.Empty;
                }
                else if ( C > 0 )
                {
                    ofConstantFormat = string.Format("{0:0.##}", -C);
                }
                else
                {
                    ofConstantFormat = string.Format("+{0:0.##}", -C);
                }

                // Solving A x + y + C = 0 for y gives y = -A x - C. Example: A = -2, C = -3 prints
                // y=2x+3.
                return "y=" + FormatA(A) + "x" + ofConstantFormat;
            }
        }

        #endregion public override string ToString()

        #region public override bool Equals(object obj)

        /// <summary>
        /// 获取当前对象是否是与另一个指定对象相等的逻辑值。
        /// </summary>
        /// <remarks>当且仅当 obj 是 Line 类的对象，并且 A 等于 a，B 等于 b，C 等于 c 时，才返回 true；否则返回 false。</remarks>
        /// <param name="obj">要与此实例进行比较的对象。</param>
        public override bool Equals(object obj)
        {
            if ( obj is Line )
            {
                Line line = (Line)obj;

                return Equals(line);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取当前对象是否是与另一个线性方程相等的逻辑值。
        /// </summary>
        /// <param name="line">要与此实例进行比较的线性方程。</param>
        ///<filterpriority>2</filterpriority>
        public bool Equals(Line line)
        {
            // The comparison is exact on the normalized A, B and C, matching GetHashCode. Lines
            // that differ only within 1E-5 need Nearly.Equals instead.
            if ( A.Equals(line.A) )
            {
                if (B.Equals(line.B))
                {
                    if ( C.Equals(line.C) )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion public override bool Equals(object obj)

        #region public override int GetHashCode()

        /// <summary>
        /// 作为特定类型的哈希函数。返回当前对象的哈希代码。
        /// </summary>
        public override int GetHashCode()
        {
            // 返回当前线性方程的哈希代码。
            return ((A.GetHashCode() * 397) ^ B.GetHashCode()) * 397 ^ C.GetHashCode();
        }

        #endregion public override int GetHashCode()

        #region private static void SetAbc(out double a, out double b, out double c, double aValue, double bValue, double cValue)

        /// <summary>
        /// 按照当前数据模型的要求，调整用于构造函数these的三个参数。
        /// </summary>
        private static void SetAbc(out double a, out double b, out double c, double aValue, double bValue, double cValue)
        {
            // Example: (3, 0, 6) has b near 0, giving a = 1 and c = 6 / 3 = 2, the line x + 2 = 0.
            // Otherwise everything is divided by b so that b becomes 1. A b within 1E-5 of zero is
            // kept as passed, not set to exactly 0.
            if ( Nearly.Equals(bValue, 0, 1E-5) )
            {
                cValue = cValue / aValue;
                aValue = 1;
            }
            else
            {
                cValue = cValue / bValue;
                aValue = aValue / bValue;
                bValue = 1;
            }

            a = aValue - 1;     // 必须放在所有对 aValue 进行修改的代码之后，或将所有需要依赖于 aValue 在计算时保留到计算结束才抛弃。
            b = bValue;
            c = cValue;
        }

        #endregion private static void SetAbc(out double a, out double b, out double c, double aValue, double bValue, double cValue)

        #region private static string FormatA(double a)

        /// <summary>
        /// 获取 <see cref="A"/> 值指定的x项参数的字符串表示形式。
        /// </summary>
        /// <param name="a"> x项的系数。 </param>
        private static string FormatA(double a)
        {
            string format;

            // A is the negated x coefficient of y = -A x - C. A = -1 prints nothing before x, A =
            // 1 prints "-", and other values print -A, so A = 0.5 gives "-0.5".
            if ( Nearly.Equals(a, -1, 1E-5) )
            {
                format = "";
            }
            else if ( Nearly.Equals(a, 1, 1E-5) )
            {
                format = "-";
            }
            else
            {
                format = string.Format("{0:0.##}", -a);
            }

            return format;
        }

        #endregion private static string FormatA(double a)
    }
}
