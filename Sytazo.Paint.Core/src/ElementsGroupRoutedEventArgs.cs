using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素加入/移除分组发生变化后的参数。这个类基于路由事件，与基于.NET事件的类 <see cref="ElementsGroupEventArgs"/>不同。
    /// </summary>
    public class ElementsGroupRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 元素。
        /// </summary>
        public IElement[] Elements { get; internal set; }

        /// <summary>
        /// 元素所在场景。
        /// </summary>
        public Slide Slide { get; internal set; }

        /// <summary>
        /// 元素分组。
        /// </summary>
        public ElementGroup Group { get; internal set; }

        /// <summary>
        /// 用场景和元素分组信息构建分组路由参数。
        /// </summary>
        /// <param name="routedEvent">路由事件。</param>
        /// <param name="slide">场景。</param>
        /// <param name="group">元素分组。</param>
        /// <param name="elements">元素。</param>
        public ElementsGroupRoutedEventArgs(RoutedEvent routedEvent, Slide slide, ElementGroup group, IEnumerable<IElement> elements)
            : base(routedEvent, slide)
        {
            RoutedEvent = routedEvent;
            Slide = slide;
            Group = group;
            // A null elements argument throws from ToArray.
            Elements = elements as IElement[] ?? elements.ToArray();
        }
    }
}
