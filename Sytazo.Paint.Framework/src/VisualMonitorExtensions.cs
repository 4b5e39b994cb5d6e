using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 画板、页面等可视元素所在显示器的扩展。
    /// </summary>
    public static class VisualMonitorExtensions
    {
        /// <summary>
        /// 获取可视元素所在（或最接近）的显示器；尚未显示在窗口中时为主显示器。
        /// </summary>
        public static MonitorDevice GetMonitor(this Visual visual)
            => PresentationSource.FromVisual(visual) is HwndSource source
                ? MonitorDevice.FromWindow(source.Handle)
                : MonitorDevice.Primary;
    }
}
