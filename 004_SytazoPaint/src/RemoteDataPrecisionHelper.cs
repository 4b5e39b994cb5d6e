/*
 * Extension methods that round a double, or each of a Rect's left, top, width and height, to three
 * decimals with Math.Round's default rounding, so 1.23456 becomes 1.235.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 计算跨服务器的小数点精度漂移
    /// </summary>
    internal static class RemoteDataPrecisionHelper
    {
        public static double ToRemote(this double dValue)
        {
            return Math.Round(dValue, 3);
        }

        public static Rect ToRemote(this Rect value)
        {
            return new Rect(value.Left.ToRemote(), value.Top.ToRemote(), value.Width.ToRemote(), value.Height.ToRemote());
        }
    }
}
