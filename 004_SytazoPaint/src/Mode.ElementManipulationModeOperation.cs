/*
 * Connects a slide's elements to one shared ElementManipulationHandler while the mode is switched
 * on. Each element is wrapped in an adapter, or used directly if it already is one, stored under
 * its sender, enabled for manipulation and wired to the handler's event methods. The handler finds
 * adapters through that mapping. Elements added or removed while the mode is on are attached or
 * detached through the slide's collection events, and switching off cancels any running
 * manipulation before detaching every element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Sytazo.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    ///     表示支持元素操作的操作模式准备类。
    /// </summary>
    public sealed class ElementManipulationModeOperation : IModePrepareOperation,  IModeOperation
    {
        private readonly Dictionary<object, IElementManipulationAdapter> _elementHostMapping =
            new Dictionary<object, IElementManipulationAdapter>();
        private readonly ElementManipulationHandler _handler;

        public ElementManipulationModeOperation()
        {
            // getHost returns null for senders missing from the mapping, which the handler treats
            // as events to ignore.
            _handler = new ElementManipulationHandler(() => CurrentSlide,
                element =>
                {
                    IElementManipulationAdapter value;
                    if (_elementHostMapping.TryGetValue(element, out value))
                        return value;
                    return null;
                });
        }

        /// <summary>
        /// Must be set before switching on or off, since both read it directly. The handler reads
        /// it lazily through the lambda above.
        /// </summary>
        public Slide CurrentSlide { get; set; }

        void IModePrepareOperation.OnSwitchOn()
        {
            var slide = CurrentSlide;
            // Removing before adding keeps a repeated switch-on from subscribing twice.
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;

            slide.ElementsAdded += OnElementsAdded;
            slide.ElementsRemoved += OnElementsRemoved;

            // Elements already on the slide are attached here; later ones arrive through
            // OnElementsAdded.
            slide.Elements.ForEach(x => StartManipulate(x));
        }

        void IModePrepareOperation.OnSwitchOff()
        {
            var slide = CurrentSlide;

            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;

            // Canceling first restores any running gesture and clears the handler's state before
            // the adapters are disconnected.
            _handler.OnManipulationCanceled();
            slide.Elements.ForEach(x => StopManipulate(x));
        }

        private void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x => StartManipulate(x));
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x => StopManipulate(x));
        }

        private void StartManipulate(UIElement element, object sender = null)
        {
            IElementManipulationAdapter adapter;
            // Plain Elements get a new ElementManipulationAdapter, while objects that already
            // implement the interface serve as their own adapter.
            if (element is Element)
            {
                adapter = new ElementManipulationAdapter(CurrentSlide, (Element)element);
            }
            else if (element is IElementManipulationAdapter)
            {
                adapter = (IElementManipulationAdapter)element;
            }
            else
            {
                throw new NotSupportedException("暂仅支持对 Element（和 SelectionBox）进行操作抽象。");
            }
            // The key defaults to the element itself, matching the sender that the forwarded
            // events report.
            sender = sender ?? element;
            // Registering the same key again replaces the stored adapter.
            _elementHostMapping[sender] = adapter;

            adapter.IsManipulationEnabled = true;
            adapter.ManipulationStarting += _handler.OnManipulationStarting;
            adapter.ManipulationStarted += _handler.OnManipulationStarted;
            adapter.ManipulationInertiaStarting += _handler.OnManipulationInertiaStarting;
            adapter.ManipulationBoundaryFeedback += _handler.OnManipulationBoundaryFeedback;
            adapter.ManipulationDelta += _handler.OnManipulationDelta;
            adapter.ManipulationCompleted += _handler.OnManipulationCompleted;
        }

        private void StopManipulate(UIElement element, object sender = null)
        {
            sender = sender ?? element;
            // Elements missing from the mapping are ignored, so a second stop call does nothing.
            if (_elementHostMapping.ContainsKey(sender))
            {
                var adapter = _elementHostMapping[sender];
                _elementHostMapping.Remove(sender);

                adapter.IsManipulationEnabled = false;
                adapter.ManipulationStarting -= _handler.OnManipulationStarting;
                adapter.ManipulationStarted -= _handler.OnManipulationStarted;
                adapter.ManipulationInertiaStarting -= _handler.OnManipulationInertiaStarting;
                adapter.ManipulationBoundaryFeedback -= _handler.OnManipulationBoundaryFeedback;
                adapter.ManipulationDelta -= _handler.OnManipulationDelta;
                adapter.ManipulationCompleted -= _handler.OnManipulationCompleted;
            }
        }
    }
}
