/*
 * Attaches pen (stylus) manipulation to the elements of the current slide while the mode is on,
 * and detaches it when the mode goes off. Each element gets an adapter, stored in a dictionary
 * keyed by the element or by a given sender. A single shared handler receives every element's
 * stylus events and finds the adapter through that dictionary. The slide's add and remove events
 * keep the dictionary in step with the slide. CurrentSlide must be set before switching on, and
 * must be the same slide when switching off.
 */
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 使用笔对元素进行操作的模式实现。
    /// </summary>
    public sealed class ElementManipulationOnStylusModeOperation : IModePrepareOperation
    {
        // 组合 ElementManipulationOnStylusHandler，借此暴露统一的对元素操作的抽象功能。
        private readonly ElementManipulationOnStylusHandler handler;

        // 当前幻灯片。
        private Slide currentSlide;

        // 已适配的元素（最小的对象绑定单位）。
        private readonly Dictionary<object, IElementManipulationAdapter> adapters = new Dictionary<object, IElementManipulationAdapter>();

        /// <summary>
        /// 初始化 <see cref="ElementManipulationOnStylusModeOperation"/> 类的新实例。
        /// </summary>
        public ElementManipulationOnStylusModeOperation()
        {
            // The handler reads the slide and the adapters through these delegates, so it sees
            // later changes to both. The lookup returns null instead of throwing for an element
            // that has no adapter.
            handler = new ElementManipulationOnStylusHandler(
                () => CurrentSlide,
                element => adapters.TryGetValue(element, out var adapter) ? adapter : null);
        }

        /// <summary>
        /// 获取或设置当前幻灯片。
        /// </summary>
        public Slide CurrentSlide { get => currentSlide; set => currentSlide = value; }

        void IModePrepareOperation.OnSwitchOn()
        {
            var slide = CurrentSlide;
            // Removing before adding keeps each handler attached once, even if the mode is
            // switched on twice in a row.
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;
            slide.ElementsAdded += OnElementsAdded;
            slide.ElementsRemoved += OnElementsRemoved;

            slide.Elements.ForEach(x => StartManipulate(x));
        }

        void IModePrepareOperation.OnSwitchOff()
        {
            var slide = CurrentSlide;
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;

            // 结束当前的操作。
            handler.OnManipulationCanceled();
            slide.Elements.ForEach(x => StopManipulate(x));
        }

        private void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
            => e.Items.ForEach(x => StartManipulate(x));

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
            => e.Items.ForEach(x => StopManipulate(x));

        private void StartManipulate(UIElement element, object sender = null)
        {
            IElementManipulationAdapter context;
            // An Element gets a new adapter bound to the current slide. An element that already
            // implements the adapter interface serves as its own adapter. Any other type throws
            // before the dictionary or events are touched.
            if (element is Element elementCore)
                context = new ElementManipulationAdapter(CurrentSlide, elementCore);
            else if (element is IElementManipulationAdapter AdaptedElementManipulationContext)
                context = AdaptedElementManipulationContext;
            else throw new NotSupportedException("暂仅支持对 Element（和 SelectionBox）进行操作抽象。");

            sender = sender ?? element;  // 没有指定 Sender 则以 element 为标识，但有指定则以指定的为标识。
            // The indexer overwrites instead of throwing, so starting the same key twice replaces
            // its adapter.
            adapters[sender] = context;
            element.StylusDown -= handler.OnStylusDown;
            element.StylusMove -= handler.OnStylusMove;
            element.StylusUp -= handler.OnStylusUp;
            element.StylusLeave -= handler.OnStylusLeave;
            element.StylusDown += handler.OnStylusDown;
            element.StylusMove += handler.OnStylusMove;
            element.StylusUp += handler.OnStylusUp;
            element.StylusLeave += handler.OnStylusLeave;
        }

        private void StopManipulate(UIElement element, object sender = null)
        {
            sender = sender ?? element;  // 没有指定 Sender 则以 element 为标识，但有指定则以指定的为标识。
            // Only keys registered by StartManipulate are detached, so stopping an unknown or
            // already stopped element does nothing.
            if (adapters.ContainsKey(sender))
            {
                _ = adapters[sender];
                adapters.Remove(sender);
                element.StylusDown -= handler.OnStylusDown;
                element.StylusMove -= handler.OnStylusMove;
                element.StylusUp -= handler.OnStylusUp;
                element.StylusLeave -= handler.OnStylusLeave;
            }
        }
    }
}
