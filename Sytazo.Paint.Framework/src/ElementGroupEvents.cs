/*
 * Two event argument types describe a change to an element group: the group and the elements it
 * affects. The routed form accepts only the four group events of GroupEvents and calls handlers as
 * ElementGroupChangedRoutedEventHandler. FromRoutedEventArgs turns it into the plain EventArgs
 * form, which carries the same group and the same Elements array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Elements;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 元素组的事件参数类。
    /// </summary>
    public class ElementGroupChangedRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 触发本事件的元素组。
        /// </summary>
        public IGroupElement Group { get; }

        /// <summary>
        /// 本事件影响的元素。
        /// </summary>
        public Element[] Elements { get; }

        /// <summary>
        /// 初始化 <see cref="ElementGroupChangedRoutedEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="routedEvent">触发本次事件的事件类型。</param>
        /// <param name="group">触发事件的元素组。</param>
        /// <param name="elements">本次事件影响的元素。</param>
        /// <exception cref="ArgumentNullException">参数为 <c>null</c>。</exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="routedEvent"/> 参数的值不是由 <see cref="GroupEvents"/> 类注册的。
        /// </exception>
        public ElementGroupChangedRoutedEventArgs([NotNull] RoutedEvent routedEvent, [NotNull] IGroupElement group, [NotNull] IEnumerable<Element> elements)
        {
            if (routedEvent == null) throw new ArgumentNullException(nameof(routedEvent));
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (elements == null) throw new ArgumentNullException(nameof(elements));

            // Any routed event other than GroupedEvent, UngroupedEvent, GroupingEvent or
            // UngroupingEvent is rejected, so these arguments only travel with group events.
            if (routedEvent != GroupEvents.GroupedEvent &&
                routedEvent != GroupEvents.UngroupedEvent &&
                routedEvent != GroupEvents.GroupingEvent &&
                routedEvent != GroupEvents.UngroupingEvent)
                throw new ArgumentException();

            RoutedEvent = routedEvent;
            Group       = group;
            // An array argument is stored by reference, so later changes the caller makes to it
            // show through Elements; any other sequence is enumerated once into a new array.
            Elements    = (elements as Element[]) ?? elements.ToArray();
        }

        /// <summary>
        /// 调用事件处理程序。
        /// </summary>
        /// <param name="genericHandler">事件处理程序。</param>
        /// <param name="genericTarget">事件对象。</param>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((ElementGroupChangedRoutedEventHandler) genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// 元素组的事件参数类。
    /// </summary>
    public class ElementGroupChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 触发本事件的元素组。
        /// </summary>
        public IGroupElement Group { get; private set; }

        /// <summary>
        /// 本事件影响的元素。
        /// </summary>
        public Element[] Elements { get; private set; }

        public ElementGroupChangedEventArgs([NotNull] IGroupElement group, [NotNull] IEnumerable<Element> elements)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            Group    = group;
            // This follows the same rule as the routed form: an array is kept as given, and any
            // other sequence is copied once.
            Elements = (elements as Element[]) ?? elements.ToArray();
        }

        /// <summary>
        /// The new arguments share the Elements array with e rather than copying it.
        /// </summary>
        public static ElementGroupChangedEventArgs FromRoutedEventArgs(ElementGroupChangedRoutedEventArgs e)
            => new(e.Group, e.Elements);
    }
}
