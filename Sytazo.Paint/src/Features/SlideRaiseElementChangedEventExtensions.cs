using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 包括支持元素改变事件的绘制操作。
    /// </summary>
    public static class SlideRaiseElementChangedEventExtensions
    {
        /// <summary>
        /// 引发过程化的操作。在 <see cref="Slide"/> 元素上引发过程化的 <see cref="Slide.ElementsChangedEvent"/> 事件。
        /// </summary>
        /// <param name="slide">绘制的面。</param>
        /// <param name="deltas">改变列表。</param>
        public static void RaiseElementChangedEventInProgress(this Slide slide, IEnumerable<ElementDelta> deltas)
        {
            // The deltas are copied to an array so listeners see a fixed snapshot even if the
            // source is lazy. The false flag marks the change as still in progress.
            slide.RaiseEvent(new RoutedElementsChangedEventArgs(Slide.ElementsChangedEvent, deltas.ToArray(), false));
        }

        /// <summary>
        /// 引发已完成的操作。在 <see cref="Slide"/> 元素上引发已完成的 <see cref="Slide.ElementsChangedEvent"/> 事件。
        /// </summary>
        /// <param name="slide">绘制的面。</param>
        /// <param name="deltas">改变列表。</param>
        public static void RaiseElementChangedEventFinally(this Slide slide, IEnumerable<ElementDelta> deltas)
        {
            slide.RaiseEvent(new RoutedElementsChangedEventArgs(Slide.ElementsChangedEvent, deltas.ToArray(), true));
        }

        /// <summary>
        /// 引发已完成的操作。在 <see cref="Slide"/> 元素上引发已完成的 <see cref="Slide.ElementsChangedEvent"/> 事件。
        /// </summary>
        public static void RaiseElementChangedEventFinally(this Slide slide, IEnumerable<Element> elements)
        {
            // Used when no start state is known. Each delta uses the current save info as both the
            // old and the new value.
            slide.RaiseEvent(new RoutedElementsChangedEventArgs(Slide.ElementsChangedEvent,
                elements
                    .Select(x =>
                    {
                        var save = x.GetElementSaveInfo();
                        return new ElementDelta(x, save, save);
                    })
                    .ToArray(), true));
        }

        /// <summary>
        /// 引发过程化的操作。在 <see cref="Slide"/> 元素上引发过程化的 <see cref="Slide.ElementsChangedEvent"/> 事件。
        /// </summary>
        public static void RaiseElementChangedEventInProgress(this Slide slide, ElementDelta delta)
        {
            RaiseElementChangedEventInProgress(slide, new[] { delta });
        }

        /// <summary>
        /// 引发已完成的操作。在 <see cref="Slide"/> 元素上引发已完成的 <see cref="Slide.ElementsChangedEvent"/> 事件。
        /// </summary>
        public static void RaiseElementChangedEventFinally(this Slide slide, ElementDelta delta)
        {
            RaiseElementChangedEventFinally(slide, new[] { delta });
        }

        /// <summary>
        /// 引发已完成的操作。在 <see cref="Slide"/> 元素上引发已完成的 <see cref="Slide.ElementsChangedEvent"/> 事件。
        /// </summary>
        public static void RaiseElementChangedEventFinally(this Slide slide, Element element)
        {
            RaiseElementChangedEventFinally(slide, new[] { element });
        }
    }
}
