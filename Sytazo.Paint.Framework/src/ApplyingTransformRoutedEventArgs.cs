using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示正在变换的路由事件的参数。
    /// </summary>
    public abstract class ApplyingTransformRoutedEventArgs : TransformRoutedEventArgs
    {
        /// <summary>
        /// 变换的中心点的 X 坐标。
        /// </summary>
        public int OriginX;

        /// <summary>
        /// 变换的中心点的 Y 坐标。
        /// </summary>
        public int OriginY;

        /// <summary>
        /// 变换后，元素的位置和大小。
        /// </summary>
        public Rect DesiredBounds;

        /// <summary>
        /// 变换后，元素的旋转角度。
        /// </summary>
        public double DesiredRotation;

        /// <summary>
        /// 初始化 <see cref="ApplyingTransformRoutedEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="routedEvent">与此路由事件数据实例关联的路由事件的标识符。</param>
        /// <param name="slide">接收路由事件的页面。</param>
        /// <param name="elements">路由事件处理程序正在操作的元素集合。</param>
        /// <param name="primaryBehavior">用于计算元素当前位置的基本行为。</param>
        /// <param name="currentBehavior">用于计算元素当前位置的当前行为。</param>
        protected ApplyingTransformRoutedEventArgs(
            RoutedEvent routedEvent,
            [NotNull] Slide slide,
            [NotNull] IEnumerable<Element> elements,
            TransformBehavior primaryBehavior,
            TransformBehavior currentBehavior)
            : base(routedEvent, slide, elements, primaryBehavior, currentBehavior)
        {
        }
    }
}
