/*
 * Derives pen pressure from touch contact size. Each point's Width and Height are converted to
 * pixels, the larger is divided by StandWidth, and the result, clamped to (0,1], becomes
 * PressureFactor in a new collection. HasTouchAreaInfo checks whether points report Width.
 * HasPressureInfo checks whether any PressureFactor differs from 0.5, the value WPF reports for
 * points without pressure.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 触摸区域帮助类
    ///  Stylus-手写笔的缩写 Pressure-压力
    /// </summary>
    public static class TouchAreaHelper
    {
        /// <summary>
        ///  标准宽度, 触摸区域除于标准宽度，就是压力因子(值为140)
        /// </summary>
        public const double StandWidth = 140;

        /// <summary>
        /// 尝试获取压力 因子
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static StylusPointCollection GetPressurStylusPoints(StylusPointCollection points)
        {
            // A new collection with the same description is filled. StylusPoint is a struct, so
            // setting PressureFactor on the local copy leaves the input collection unchanged.
            StylusPointCollection newPoints = new StylusPointCollection(points.Description);

            for (int i = 0; i < points.Count; i++)
            {
                StylusPoint originStylusPoint = points[i];

                //获取宽度（像素）
                double width = GetStylusPointWidthOrHeight(originStylusPoint, true);

                //获取高度（像素）
                double height = GetStylusPointWidthOrHeight(originStylusPoint, false);

                // Examples: a contact 70 px wide and 50 px high gives 70/140 = 0.5, a 280 px
                // contact is clamped to 1, and a point with no size data gives 0, which becomes
                // 0.00001.
                float pressureFactor = (float)(Math.Max(width, height) / StandWidth);

                //限制PressureFactor在0 ~ 1之间
                if (pressureFactor > 1)
                    pressureFactor = 1;
                if (pressureFactor <= 0)
                    pressureFactor = 0.00001f;

                originStylusPoint.PressureFactor = pressureFactor;
                newPoints.Add(originStylusPoint);
            }

            return newPoints;

        }

        /// <summary>
        /// 是否有 触摸区域信息
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool HasTouchAreaInfo(StylusPointCollection points)
        {
            return points.Description.HasProperty(StylusPointProperties.Width);
        }

        /// <summary>
        /// 是否有 压力 信息
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool HasPressureInfo(StylusPointCollection points)
        {
            bool hasPressureInfo = false;
            foreach (var pt in points)
            {
                // Any value other than 0.5 counts as real pressure. An empty collection returns
                // false.
                if (Math.Abs(pt.PressureFactor - 0.5) > 0.00001)
                {
                    hasPressureInfo = true;
                    break;
                }
            }

            return hasPressureInfo;
        }
        /// <summary>
        /// 获取点的宽度 像素为单位. 输入参数 isWidth 用来区分是宽度还是高度
        /// </summary>
        /// <param name="stylusPoint"></param>
        /// <param name="isWidth"></param>
        /// <returns></returns>
        public static double GetStylusPointWidthOrHeight(StylusPoint stylusPoint, bool isWidth)
        {
            StylusPointProperty propertyInfo = isWidth ? StylusPointProperties.Width : StylusPointProperties.Height;
            double wh = 0;
            // A point without the property returns 0.
            if (stylusPoint.HasProperty(propertyInfo))
            {
                wh = stylusPoint.GetPropertyValue(propertyInfo);
                StylusPointPropertyInfo info = stylusPoint.Description.GetPropertyInfo(propertyInfo);
                // Raw values are in device units per Resolution. A zero resolution yields 0
                // instead of dividing by zero.
                if (!AreClose(info.Resolution, 0))
                    wh /= info.Resolution;
                else
                    wh = 0;

                // Centimeters are turned into inches first. Any other unit is treated as inches.
                if (info.Unit == StylusPointPropertyUnit.Centimeters)
                    wh /= 2.54;

                // Inches become pixels at 96 per inch. For example, raw 500 at resolution 1000 per
                // inch is 0.5 in, which is 48 px.
                wh *= 96;
            }

            return wh;
        }

        private static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
                return true;
            // The tolerance scales double machine epsilon by the values' magnitudes plus 10, so
            // values near zero are compared against a small absolute margin.
            double tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.2204460492503131E-16;
            double difference = value1 - value2;
            return -tolerance < difference && tolerance > difference;
        }
    }
}
