/*
 * Two board initializers that replace the eraser-gesture callbacks in a board's
 * EraserGestureSettings. The first turns off touch-area sizing, always returns the default eraser
 * size and reports that no input is an eraser gesture. The second derives the eraser size from the
 * first stylus point's contact width and height. It converts that contact to DIPs, widens it to a
 * 2:3 box and clamps it between a content-scaled minimum and a maximum. It reports an eraser
 * gesture when the contact, reported in centimetres, is 5 or more in both dimensions. Both only
 * assign delegates, so the settings decide when they are called.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using Sytazo.Windows;
using System.Linq;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing;

/// <summary>
/// 橡皮半径刷新，禁止手开的橡皮
/// </summary>
public class DisableEraserGestureBoardInitializer : IPaintBoardInitializer
{
    public void Initialize(Board board)
    {
        var eraserGestureSettings = board.GetSettings<EraserGestureSettings>();
        // With touch-area sizing off, GetEraserSizeAlgorithm below is the size source, and it
        // ignores its arguments.
        eraserGestureSettings.AdjustEraserSizeByTouchArea = false;
        eraserGestureSettings.GetEraserSizeAlgorithm = (_, _) =>
        {
            return EraserSettings.DefaultEraserSize;
        };
        // Returning false for every input means touch never switches into erasing through this
        // check.
        eraserGestureSettings.OnIsEraserGestureByInputArgs = (_, _) => false;
    }
}

/// <summary>
/// 橡皮半径根据笔尖大小计算
/// </summary>
public class Generation6OrCompatibleDeviceEraserSizeBoardInitializer : IPaintBoardInitializer
{
    public void Initialize(Board board)
    {
        var eraserGestureSettings = board.GetSettings<EraserGestureSettings>();
        eraserGestureSettings.GetEraserSizeAlgorithm = (arg, mode) =>
        {
            var screenSize = mode.CurrentSlide.GetMonitor().PixelBounds.Size;
            var device2DIPScale = mode.CurrentSlide.GetScalingRatioToDevice();
            // Only the first stylus point of the input is examined; later points in the same batch
            // do not change the size.
            var st = arg.GetStylusPoints().First();
            if (st.HasProperty(StylusPointProperties.Width) && st.HasProperty(StylusPointProperties.Height))
            {
                // 获取笔尖宽高
                var widthInfo = st.Description.GetPropertyInfo(StylusPointProperties.Width);
                var w = st.GetPropertyValue(StylusPointProperties.Width);
                // The raw contact value is scaled as a fraction of the property's maximum across
                // the full monitor pixel width, then turned into DIPs. Example: w 100, maximum
                // 1000, screen width 1920, scale 1.5 gives 100*1920/1000/1.5 = 128.
                var width = (w * screenSize.Width / widthInfo.Maximum / device2DIPScale.Width);

                var heightInfo = st.Description.GetPropertyInfo(StylusPointProperties.Height);
                var h = st.GetPropertyValue(StylusPointProperties.Height);
                var height = (h * screenSize.Height / heightInfo.Maximum / device2DIPScale.Height);

                double width0 = width;
                double height0 = height;

                // Grows one side so height is 1.5 times width. For example, 40x30 becomes 40x60,
                // and 40x90 becomes 60x90. The box always encloses the measured contact.
                if(height0 < 1.5 * width0)
                {
                    height0 = 1.5 * width0;
                }
                else
                {
                    width0 = height0 / 1.5;
                }
                Size? maxEraseSize = eraserGestureSettings.MaxEraserSize;
                // The minimum is the default size divided by the board's content scale. With
                // ContentScaleX 2, the minimum width is half the default. Only the width is
                // compared, and the whole minimum size is returned when it is too small.
                Size fixedMinUnitSize = new Size(
                    EraserSettings.DefaultEraserSize.Width / board.ContentScaleX, EraserSettings.DefaultEraserSize.Height / board.ContentScaleY);
                if (width0 < fixedMinUnitSize.Width)
                {
                    return fixedMinUnitSize;
                }
                else
                {
                    //判断maxEraseSize是否为空
                    maxEraseSize ??= new Size(
                        screenSize.Width / device2DIPScale.Width * 1,
                        screenSize.Height / device2DIPScale.Height * 1);
                    // With no MaxEraserSize, the limit is the whole monitor in DIPs. Each clamp
                    // scales the other side by the same factor, keeping the 2:3 shape. Example
                    // with a 1280x720 limit: 2000x3000 becomes 1280x1920, then 480x720.
                    if (width0 > maxEraseSize.Value.Width)
                    {
                        height0 = height0 * maxEraseSize.Value.Width / width0;
                        width0 = maxEraseSize.Value.Width;
                    }
                    if (height0 > maxEraseSize.Value.Height)
                    {
                        width0 = width0 * maxEraseSize.Value.Height / height0;
                        height0= maxEraseSize.Value.Height;
                    }
                    return new Size(width0, height0);
                }
            }

            // Devices that do not report contact width and height fall back to the default size.
            return EraserSettings.DefaultEraserSize;
        };
        eraserGestureSettings.OnIsEraserGestureByInputArgs = (arg, _) =>
        {
            var st = arg.GetStylusPoints().First();
            if (st.HasProperty(StylusPointProperties.Width) && st.HasProperty(StylusPointProperties.Height))
            {
                // 获取笔尖宽高
                var widthInfo = st.Description.GetPropertyInfo(StylusPointProperties.Width);
                var heightInfo = st.Description.GetPropertyInfo(StylusPointProperties.Height);
                // Only devices reporting both dimensions in centimetres qualify; any other unit
                // yields false.
                if (widthInfo.Unit == StylusPointPropertyUnit.Centimeters
                    && heightInfo.Unit == StylusPointPropertyUnit.Centimeters)
                {
                    // Dividing by Resolution converts the raw property value into its reported
                    // unit, here centimetres.
                    var width = st.GetPropertyValue(StylusPointProperties.Width) / widthInfo.Resolution;
                    var height = st.GetPropertyValue(StylusPointProperties.Height) / heightInfo.Resolution;
                    return width >= 5 && height >= 5;
                }
            }

            return false;
        };
    }
}
