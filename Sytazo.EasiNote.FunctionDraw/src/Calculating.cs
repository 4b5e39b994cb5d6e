using System;
using System.Collections.Generic;
using Sytazo.EasiNote.Utils;
using System.Reflection;
using System.Globalization;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// Samples Express over [MinValueX, MaxVauleX] in steps of Interval. A NaN Y, or a Y outside
    /// [MinValueY, MaxValueY], becomes a break point, so those stretches are not drawn.
    /// </summary>
    class Calculating
    {
        private IList<MathPoint> _result;

        /// <summary>
        /// 表达式
        /// </summary>
        public string Express { get; set; }

        /// <summary>
        /// 插值
        /// </summary>
        public double Interval { get; set; }

        /// <summary>
        /// 横坐标最大值
        /// </summary>
        public double MaxVauleX { get; set; }

        /// <summary>
        /// 横坐标最小值
        /// </summary>
        public double MinValueX { get; set; }

        /// <summary>
        /// 纵坐标最大值
        /// </summary>
        public double MaxValueY { get; set; }

        /// <summary>
        /// 纵坐标最小值
        /// </summary>
        public double MinValueY { get; set; }

        public IList<MathPoint> CalculatResult
        {
            get
            {
                return _result;
            }
        }

        public IList<MathPoint> CalculatAction()
        {

            if (string.IsNullOrEmpty(Express))
            {
                throw new System.ArgumentNullException(Express);
            }

            // NaN or a non-positive Interval counts as unset here, since X would never pass
            // MaxVauleX and the loop would not end.
            if (Double.IsNaN(Interval) || Interval <= 0)
            {
                throw new System.Exception("Do not Set Interval");
            }

            if (Double.IsNaN(MaxVauleX) || Double.IsNaN(MinValueX))
            {
                throw new System.Exception("Do not Set MaxValueX Or MinValueX");
            }

            if (Double.IsNaN(MaxValueY) || Double.IsNaN(MinValueY))
            {
                throw new System.Exception("Do not Set MaxValueY Or MinValueY");
            }

            double X = MinValueX;

            _result = new List<MathPoint>();

            // The returned method is invoked statically (null target) with X as its only argument.
            MethodInfo method = MathCompilerUnit.GetMethod(Express);

            // Repeated floating-point addition accumulates error, so samples need not land on
            // MaxVauleX. For example, Min 0, Max 1 and Interval 0.3 sample roughly 0, 0.3, 0.6 and
            // 0.9, and the loop exits near X = 1.2.
            for (; X <= MaxVauleX; X += Interval)
            {
                object Y;

                Y = method.Invoke(null, BindingFlags.Default, null, new object[] { X }, CultureInfo.InvariantCulture);

                // The invariant string round trip turns whatever numeric type the method returns
                // into a double.
                double resultY = double.Parse(string.Format(CultureInfo.InvariantCulture, "{0}", Y), CultureInfo.InvariantCulture);

                if (!double.IsNaN(resultY) && resultY <= MaxValueY && resultY >= MinValueY)
                {
                    _result.Add(new MathPoint(X, resultY));
                }
                else
                {
                    // Break points carry 0,0 because their coordinates are never drawn.
                    _result.Add(new MathPoint(0, 0, true));
                }
            }

            // Unless the last sample (X - Interval) landed on MaxVauleX, the right endpoint is evaluated once
            // more and appended if it is in range. An out-of-range endpoint is dropped rather than
            // added as a break.
            if ((Math.Abs(MaxVauleX - (X - Interval)) > 0))
            {
                object Y;

                Y = method.Invoke(null, BindingFlags.Default, null, new object[] { MaxVauleX }, CultureInfo.InvariantCulture);

                double resultY = double.Parse(string.Format(CultureInfo.InvariantCulture, "{0}", Y), CultureInfo.InvariantCulture);

                if (!Double.IsNaN(resultY) && resultY <= MaxValueY && resultY >= MinValueY)
                {
                    _result.Add(new MathPoint(MaxVauleX, resultY));
                }
            }

            return _result;
        }
    }
}
