/*
 * Converts stylus point contact width and height into device-independent pixels, and derives a
 * fake pressure from that size. It also tests whether a point stream carries area or real pressure
 * data.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public static class TouchAreaHelper
    {
        /// <summary>
        /// 标准压力下的手指尖宽度
        /// </summary>
        public static double StandWidth = 140;

        /// <summary>
        /// 从StylusPointCollection对象中获得假压力值
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static StylusPointCollection GetPressurStylusPoints(StylusPointCollection points)
        {
            //此对象不进行任何修改
            var outPoints = new StylusPointCollection(points.Description);
            // StylusPoint is a struct, so setting PressureFactor changes only the local copy, and
            // the input collection is left as it was.
            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i];

                //获得满足计算条件的宽度或高度
                var width = GetStylusPointWidthOrHeight(point, true);
                var height = GetStylusPointWidthOrHeight(point, false);

                //比例 = （宽或高最大值）/标准宽度
                var factor = (float) (Math.Max(width, height) / StandWidth);
                if (factor > 1)
                {
                    factor = 1;
                }

                // The factor is zero when the point has no width or height property.
                if (factor <= 0)
                {
                    // 0 在 PressureFactor 的语义中是当作无效值看待的。
                    // 小于 0 直接抛异常，然后要定位问题就困难了
                    // 太小就设置一个最小值
                    factor = 1e-5f;
                }
                point.PressureFactor = factor;

                outPoints.Add(point);
            }

            return outPoints;
        }

        /// <summary>
        /// 轨迹中是否存在面积信息
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool HasTouchAreaInfo(StylusPointCollection points)
        {
            // Only the Width property is checked.
            return points.Description.HasProperty(StylusPointProperties.Width);
        }

        /// <summary>
        /// 轨迹中是否存在压力信息
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool HasPressureInfo(StylusPointCollection points)
        {
            foreach (var point in points)
            {
                // 0.5 is the pressure WPF reports when a device gives none, so any point that
                // differs from it counts as real pressure.
                if (Math.Abs(point.PressureFactor - 0.5) > 1e-5)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 获得StylusPoint宽度或高度的属性值(单位为设备无关像素)
        /// </summary>
        /// <param name="stylusPoint"></param>
        /// <param name="isWidth">true为Width属性值,false为Height属性值</param>
        /// <returns></returns>
        public static double GetStylusPointWidthOrHeight(StylusPoint stylusPoint, bool isWidth)
        {
            var propertyName = isWidth
                ? StylusPointProperties.Width
                : StylusPointProperties.Height;
            // Stays 0 when the point lacks the property.
            double result = 0;
            if (stylusPoint.HasProperty(propertyName))
            {
                result = stylusPoint.GetPropertyValue(propertyName);

                var propertyInfo = stylusPoint.Description.GetPropertyInfo(propertyName);

                // The raw value is divided by the resolution in units per inch or centimetre, and
                // a zero resolution gives 0. For example, raw 500 at 1000 per cm is 0.5 cm, which
                // is 0.197 in, or about 18.9 DIP.
                if (!AreClose(propertyInfo.Resolution, 0))
                {
                    result = result / propertyInfo.Resolution;
                }
                else
                {
                    result = 0;
                }

                // 将长度单位转换为英寸 Inches
                if (propertyInfo.Unit == StylusPointPropertyUnit.Centimeters)
                {
                    result /= 2.54;
                }

                // 将英寸转换为 WPF 中的设备无关像素
                // WPF 中将 96 个设备无关像素作为一英寸
                result *= 96;
            }

            return result;
        }

        private static bool AreClose(double value1, double value2)
        {
            // If two Doubles are exactly the same, return true.
            if (value1 == value2)
            {
                return true;
            }

            // 如果误差与精度的和(乘2)小于它们的差即认为它们是近似相等的
            var eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.220446049250313e-16;
            var delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }
    }
}
