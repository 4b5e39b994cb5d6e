/*
 * Sorts a touch point by its reported contact size into missing data, a large object or a thin
 * pen, using the minimum eraser size from the gesture settings.
 */
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision
{
    /// <summary>
    /// 按触摸框报告的接触面积判断输入的类型
    /// </summary>
    public static class HighPrecisionInputHelper
    {
        /// <summary>
        /// 点没有接触宽高时为 <see cref="HighPrecisionDoublePenInputType.MissingProperties"/>；
        /// 接触面积不小于最小橡皮大小时为 <see cref="HighPrecisionDoublePenInputType.LargeObject"/>；
        /// 其余当作细笔
        /// </summary>
        public static HighPrecisionDoublePenInputType GetDoublePenInputTypeByStylusPointForFlagFrogTouchFrame(StylusPoint stylusPoint)
        {
            if (!stylusPoint.HasProperty(StylusPointProperties.Width) || !stylusPoint.HasProperty(StylusPointProperties.Height))
            {
                return HighPrecisionDoublePenInputType.MissingProperties;
            }

            Size minEraserSize = EraserGestureSettings.MinEraserSize;
            double width = TouchAreaHelper.GetStylusPointWidthOrHeight(stylusPoint, true);
            double height = TouchAreaHelper.GetStylusPointWidthOrHeight(stylusPoint, false);
            // Both sides must reach the minimum. Example: with a minimum of 40×40, a 50×30 contact
            // fails on height and counts as a thin pen.
            return width >= minEraserSize.Width && height >= minEraserSize.Height
                ? HighPrecisionDoublePenInputType.LargeObject
                : HighPrecisionDoublePenInputType.ThinPen;
        }
    }
}
