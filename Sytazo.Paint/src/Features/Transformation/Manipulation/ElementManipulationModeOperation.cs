/*
 * Enables touch manipulation for each element on the current slide while the mode is on, and
 * routes the manipulation events to one shared handler. Switching on subscribes to the slide's add
 * and remove events, so elements added later get an adapter and removed ones lose theirs. Each
 * element gets an adapter, either a new wrapper or the element itself, and the adapter is stored
 * in a dictionary. The handler looks up adapters in that dictionary. CurrentSlide must be set
 * before switching on or off.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 针对 Element 对象的操作特性的实现。
    /// </summary>
    public sealed class ElementManipulationModeOperation : IModePrepareOperation
    {
        public ElementManipulationModeOperation()
        {
            // The handler gets a slide getter rather than a value, so it sees whatever
            // CurrentSlide holds when it runs. The lookup returns null for a key that has no
            // adapter.
            _operationHandler = new ElementManipulationHandler(
                () => { return CurrentSlide; },
                element =>
                {
                    if (_mapping.TryGetValue(element, out var result))
                    {
                        return result;
                    }

                    return null;
                }
            );
        }

        #region 属性

        private Slide? _currentSlide;

        /// <summary>
        /// 获取或设置当前 <see cref="Slide" />。
        /// </summary>
        public Slide? CurrentSlide
        {
            get => _currentSlide;
            set => _currentSlide = value;
        }

        #endregion

        #region 事实方法

        void IModePrepareOperation.OnSwitchOn()
        {
            var slide = CurrentSlide!;
            // Removing before adding means a repeated switch-on subscribes each handler only once,
            // because removing a handler that was never attached does nothing.
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;

            slide.ElementsAdded += OnElementsAdded;
            slide.ElementsRemoved += OnElementsRemoved;

            slide.Elements.ForEach(x => StartManipulate(x, null));
        }

        void IModePrepareOperation.OnSwitchOff()
        {
            var slide = CurrentSlide!;
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;
            // Cancels any manipulation still in progress before the adapters are detached below.
            _operationHandler.OnManipulationCanceled();
            slide.Elements.ForEach(x => StopManipulate(x, null));
        }

        #endregion

        #region 辅助方法

        private void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x => StartManipulate(x, null));
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x => StopManipulate(x, null));
        }

        /// <summary>
        /// An Element is wrapped in a new adapter bound to the current slide, and an object that
        /// already implements the adapter interface is used as is. Any other type throws
        /// NotSupportedException. The dictionary key defaults to the element itself.
        /// </summary>
        private void StartManipulate(UIElement element, object? sender = null)
        {
            IElementManipulationAdapter result;
            if (element is Element ele)
            {
                result = new ElementManipulationAdapter(CurrentSlide!, ele);
            }
            else if (element is IElementManipulationAdapter tm)
            {
                result = tm;
            }
            else
            {
                throw new NotSupportedException("暂仅支持对 Element（和 SelectionBox）进行操作抽象。");
            }

            sender = sender ?? element;
            // A second call for the same key first detaches and disables the earlier adapter,
            // then replaces it.
            StopManipulate(element, sender);
            _mapping[sender] = result;

            // Enables manipulation and forwards all six events to the shared handler.
            // StopManipulate must unsubscribe exactly these same six.
            result.IsManipulationEnabled = true;
            result.ManipulationStarting += _operationHandler.OnManipulationStarting;
            result.ManipulationStarted += _operationHandler.OnManipulationStarted;
            result.ManipulationInertiaStarting += _operationHandler.OnManipulationInertiaStarting;
            result.ManipulationBoundaryFeedback += _operationHandler.OnManipulationBoundaryFeedback;
            result.ManipulationDelta += _operationHandler.OnManipulationDelta;
            result.ManipulationCompleted += _operationHandler.OnManipulationCompleted;
        }

        /// <summary>
        /// A key with no entry is ignored, so stopping an element that was never started is
        /// harmless.
        /// </summary>
        private void StopManipulate(UIElement element, object? sender = null)
        {
            sender = sender ?? element;
            if (this._mapping.ContainsKey(sender))
            {
                var tm = _mapping[sender];
                _mapping.Remove(sender);

                tm.IsManipulationEnabled = false;

                tm.ManipulationStarting -= _operationHandler.OnManipulationStarting;
                tm.ManipulationStarted -= _operationHandler.OnManipulationStarted;
                tm.ManipulationInertiaStarting -= _operationHandler.OnManipulationInertiaStarting;
                tm.ManipulationBoundaryFeedback -= _operationHandler.OnManipulationBoundaryFeedback;

                tm.ManipulationDelta -= _operationHandler.OnManipulationDelta;
                tm.ManipulationCompleted -= _operationHandler.OnManipulationCompleted;
            }
        }

        #endregion

        #region 字段

        private readonly ElementManipulationHandler _operationHandler;
        /// <summary>
        /// Maps each key (by default the element) to the adapter whose events are currently
        /// subscribed.
        /// </summary>
        private readonly Dictionary<object, IElementManipulationAdapter> _mapping = new();

        #endregion
    }
}
