using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 自定义形状事件参数，用于在路由事件传递时传递参数
    /// </summary>
    public class ShapeRoutedEventArgs: RoutedEventArgs
    {
        /// <summary>
        /// Public field with no validation, so handlers can read it or overwrite it freely.
        /// </summary>
        public bool Show = false;

        /// <summary>
        /// source becomes the event source, and show sets Show.
        /// </summary>
        public ShapeRoutedEventArgs(RoutedEvent myEvent, object source, bool show):base(myEvent, source)
        {
            Show = show;
        }
    }
}
