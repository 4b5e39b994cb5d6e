using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素锁定/解除锁定状态变更事件的参数。这个类基于路由事件，与不基于路由的类型 <see cref="ElementLockEventArgs"/> 不同。
    /// </summary>
    public class ElementLockRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 元素状态发生变化。
        /// </summary>
        public IElement Element { get; internal set; }

        /// <summary>
        /// 元素所在场景。
        /// </summary>
        public Slide Slide { get; internal set; }

        /// <summary>
        /// 用元素状态发生变化的场景和元素信息创建路由事件参数。
        /// </summary>
        /// <param name="routedEvent">路由事件。</param>
        /// <param name="slide">场景。</param>
        /// <param name="element">元素。</param>
        public ElementLockRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IElement element)
            : base(routedEvent, slide)
        {
            // The base constructor already sets RoutedEvent and the source to the slide; Slide is
            // also exposed as a typed property.
            RoutedEvent = routedEvent;
            Slide = slide;
            Element = element;
        }
    }
}
