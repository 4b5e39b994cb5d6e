/*
 * Geometry helpers for slide points: bounding box, box centre, translation between two points, and
 * the mean rotation one contact makes around the others.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint
{
    public static class PointBoundsExtensions
    {
        public static SlideRect GetBound(this IEnumerable<SlidePoint> positions)
        {
            // Materialised once so the four Min and Max passes do not enumerate the source again.
            // An empty sequence makes Min throw InvalidOperationException.
            var slidePoints = positions as SlidePoint[] ?? positions.ToArray();
            var left = slidePoints.Min(point => point.X);
            var right = slidePoints.Max(point => point.X);

            var top = slidePoints.Min(point => point.Y);
            var bottom = slidePoints.Max(point => point.Y);

            return new SlideRect(left, top, right - left, bottom - top);
        }

        public static SlidePoint GetCenter(this SlideRect rect)
        {
            return new SlidePoint(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        public static SlidePoint GetCenter(this IEnumerable<SlidePoint> positions)
        {
            return positions.GetBound().GetCenter();
        }

        public static Vector GetTranslation(SlidePoint pointFrom, SlidePoint pointTo)
        {
            return new Vector(pointTo.X - pointFrom.X, pointTo.Y - pointFrom.Y);
        }

        /// <summary>
        /// 这里计算出该device位移相对于其他所有触点呈现出的平均旋转角度
        /// </summary>
        public static double GetRotation(DeviceEventArgs changeDevice, IEnumerable<DeviceEventArgs> devices)
        {
            var newPoint = changeDevice.Position;
            // Example: another contact at (0, 0), a first trace point at (10, 0) and a current
            // position at (0, 10) give AngleBetween of 90 degrees. The result is the signed mean
            // over all other contacts, and with none, Average throws InvalidOperationException.
            var oldPoint = changeDevice.Trace[0];

            return
                devices.Where(x => x != changeDevice)
                    .ToList()
                    .Select(otherDevice => otherDevice.Position)
                    .Average(
                        otherDevice =>
                        Vector.AngleBetween(
                            new Vector(oldPoint.X - otherDevice.X, oldPoint.Y - otherDevice.Y),
                            new Vector(newPoint.X - otherDevice.X, newPoint.Y - otherDevice.Y)));
        }
    }
}
