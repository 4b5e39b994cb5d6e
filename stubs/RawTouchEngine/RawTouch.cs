// Stand-in for the touch-frame SDKs that report the contact area of a touch: the raw touch engine and the
// MelnoZa frame information library. No touch frame is attached here, so both report absent:
// MelnoZaInfoProvider has not initialised and RawTouch knows no contact. EraserGestureHelper then takes the
// contact size from WPF's touch points, as it does when the frame's library is missing.
using System.Windows;

namespace Sytazo.Paint.Inks.Hardware.RawTouchEngine
{
    /// <summary>
    /// 触摸的接触区域
    /// </summary>
    public class TouchArea
    {
        public Point Position { get; set; }

        public Size Size { get; set; }
    }

    public class RawTouchEventArgs : RoutedEventArgs
    {
        public RawTouchEventArgs(int id, TouchArea touchArea)
        {
            Id = id;
            TouchArea = touchArea;
        }

        public int Id { get; }

        public TouchArea TouchArea { get; }
    }

    public static class RawTouch
    {
        /// <summary>
        /// 屏幕上该点的接触区域；没有触摸框报告时为空
        /// </summary>
        public static TouchArea GetTouchArea(Point screenPoint) => null;
    }

    public static class MelnoZaInfoProvider
    {
        /// <summary>
        /// 触摸框的库是否已加载
        /// </summary>
        public static bool HasInitialized => false;

        /// <summary>
        /// 是否是 MelnoZa 触摸框，未加载时不知道
        /// </summary>
        public static bool? IsMelnoZaFrame => null;
    }
}
