/*
 * Lets stylus input on an element be re-raised as mouse events. Setting the Promotion attached
 * property to a mode other than Auto gives the element a processor, kept in the private Processer
 * attached property, which hooks the element's stylus events. On each such event, the processor
 * queues a matching mouse event on the current dispatcher. The Handled attached property
 * additionally marks the down and move stylus events handled. Setting Promotion back to Auto
 * detaches the processor but keeps it for reuse.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint
{
    /// <summary>
    ///  对 UIElement 的触控输入支持.
    /// </summary>
    public class UIElementTouchSupport
    {
        #region Promotion 附加属性定义
        /// <summary>
        /// Defaults to Auto, which installs nothing; OnPromotionChanged runs whenever the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty PromotionProperty =
            DependencyProperty.RegisterAttached("Promotion", typeof(PromotionMode), typeof(UIElementTouchSupport), new PropertyMetadata(PromotionMode.Auto, OnPromotionChanged));

        public static void SetPromotion(DependencyObject element, PromotionMode value) {
            element.SetValue(PromotionProperty, value);
        }

        public static PromotionMode GetPromotion(DependencyObject element) {
            return (PromotionMode)element.GetValue(PromotionProperty);
        }
        #endregion

        #region Handled 附加属性定义

        /// <summary>
        /// 当触屏输入由鼠标模拟时，是否将 Stylus 事件视为已经处理.
        /// </summary>
        public static readonly DependencyProperty HandledProperty =
            DependencyProperty.RegisterAttached("Handled", typeof(bool), typeof(UIElementTouchSupport), new PropertyMetadata(false));

        public static void SetHandled(DependencyObject element, bool value) {
            element.SetValue(HandledProperty, value);
        }

        public static bool GetHandled(DependencyObject element) {
            return (bool)element.GetValue(HandledProperty);
        }
        #endregion

        /// <summary>
        /// OnPromotionChanged.
        /// </summary>
        /// <param name="d">DependencyObject.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnPromotionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Promotion only works on UIElements; changing it on any other DependencyObject throws
            // InvalidCastException here.
            var element = (UIElement) d;
            var promotionModeOld = (PromotionMode)e.OldValue;
            var promotionMode = (PromotionMode)e.NewValue;
            var processer = (InputPromotionProcesser)element.GetValue(ProcesserProperty);
            // Detaching first means a processor is never attached twice in a row, so its handlers
            // are never subscribed twice.
            if (promotionModeOld != PromotionMode.Auto) {
                if (processer != null) processer.Detach();
            }
            if (promotionMode != PromotionMode.Auto) {
                // A processor is created once per element and reused on later changes.
                if (processer == null) {
                    processer = InputPromotionProcesser.Get(element);
                    element.SetValue(ProcesserProperty, processer);
                }
                processer.Attach(element, promotionMode);
            }
        }

        /// <summary>
        ///  触控输入模拟鼠标输入的模式.
        /// </summary>
        public enum PromotionMode
        {
            /// <summary>
            ///  禁用.
            /// </summary>
            Auto,
            /// <summary>
            ///  直接响应.
            /// </summary>
            Invoke,
            /// <summary>
            ///  直接传递触控输入事件并拦截.
            /// </summary>
            [Obsolete("因技术原因暂无法实现。", true)]
            Immediate
        }

        /// <summary>
        /// Processer property.
        /// </summary>
        private static readonly DependencyProperty ProcesserProperty =
            DependencyProperty.RegisterAttached("Processer", typeof(InputPromotionProcesser), typeof(UIElementTouchSupport), new PropertyMetadata(null));

        /// <summary>
        ///  触控输入事件处理器.
        /// </summary>
        internal abstract class InputPromotionProcesser
        {
            #region protected fields and properties

            protected UIElement Target {
                get;
                private set;
            }

            protected PromotionMode PromotionMode {
                get;
                private set;
            }
            #endregion

            #region internal methods

            /// <summary>
            /// Ignores target and returns a new UIElementPromotionProcesser each time.
            /// </summary>
            internal static InputPromotionProcesser Get(UIElement target) {
                return new UIElementPromotionProcesser();
            }

            /// <summary>
            /// Target and PromotionMode are read by the event handlers, so Attach must come first;
            /// Detach only unhooks the events and leaves both values set.
            /// </summary>
            internal void Attach(UIElement target, PromotionMode promotionMode) {
                Target = target;
                PromotionMode = promotionMode;
                OnAttach();
            }

            internal void Detach() {
                OnDetach();
            }
            #endregion

            #region protected methods

            protected virtual void OnAttach() {
            }

            protected virtual void OnDetach() {
            }
            #endregion
        }

        /// <summary>
        ///  触控输入的支持类.
        /// </summary>
        internal abstract class InputPromotionProcesser<T> : InputPromotionProcesser where T : UIElement
        {
            /// <summary>
            /// Casts the stored target to T on every read, so a target of another type throws
            /// InvalidCastException.
            /// </summary>
            protected new T Target {
                get {
                    return (T)base.Target;
                }
            }
        }

        /// <summary>
        ///  UIElement 的触控输入事件处理器.
        /// </summary>
        internal class UIElementPromotionProcesser : InputPromotionProcesser
        {
            /// <summary>
            /// _isManipulationEnabled backing store.
            /// </summary>
            private Lazy<bool> _isManipulationEnabled;

            /// <summary>
            ///  是否可以处理输入模拟.
            /// </summary>
            private bool IsManipulationEnabled {
                get {
                    return _isManipulationEnabled.Value;
                }
            }

            protected override void OnAttach() {
                // Decided once per attach, on first use in PromoteEvent. It walks up the visual
                // tree from Target and returns true when it meets a UIElement with
                // IsManipulationEnabled before any Slide. It returns false on reaching a Slide or
                // the root, and a Slide itself is never checked. LazyThreadSafetyMode.None limits
                // it to single-thread use.
                _isManipulationEnabled = new Lazy<bool>(() => {
                    for (DependencyObject element = Target; element != null; element = VisualTreeHelper.GetParent(element)) {
                        var uiElement = element as UIElement;
                        if (element is Slide) {
                            break;
                        }
                        if (uiElement != null && uiElement.IsManipulationEnabled) {
                            return true;
                        }
                    }
                    return false;
                }, System.Threading.LazyThreadSafetyMode.None);
                // The preview handlers and StylusUp use normal subscription, so they skip events
                // that arrive already marked handled.
                Target.PreviewStylusDown += OnPreviewStylusDown;
                Target.PreviewStylusMove += OnPreviewStylusMove;
                Target.PreviewStylusUp += OnPreviewStylusUp;
                // StylusDown and StylusMove are added with handledEventsToo, so they still run
                // when the stylus event arrives already marked handled, for example by the preview
                // handlers through the Handled property.
                Target.AddHandler(UIElement.StylusDownEvent, new StylusDownEventHandler(OnStylusDown), true);
                Target.AddHandler(UIElement.StylusMoveEvent, new StylusEventHandler(OnStylusMove), true);
                Target.StylusUp += OnStylusUp;
            }

            protected override void OnDetach() {
                Target.PreviewStylusDown -= OnPreviewStylusDown;
                Target.PreviewStylusMove -= OnPreviewStylusMove;
                Target.PreviewStylusUp -= OnPreviewStylusUp;
                // RemoveHandler matches delegates by target and method, so these new delegate
                // objects remove the ones added in OnAttach.
                Target.RemoveHandler(UIElement.StylusDownEvent, new StylusDownEventHandler(OnStylusDown));
                Target.RemoveHandler(UIElement.StylusMoveEvent, new StylusEventHandler(OnStylusMove));
                Target.StylusUp -= OnStylusUp;
            }

            /// <summary>
            /// Each handler maps a stylus stage to the mouse event of the same stage and routing,
            /// using the left button, the primary mouse device, timestamp 0 and the stylus device.
            /// </summary>
            private void OnPreviewStylusDown(object sender, StylusDownEventArgs e) {
                PromoteEvent(e, () => new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left, e.StylusDevice) { RoutedEvent = UIElement.PreviewMouseDownEvent });
            }

            private void OnPreviewStylusMove(object sender, StylusEventArgs e) {
                PromoteEvent(e, () => new MouseEventArgs(Mouse.PrimaryDevice, 0, e.StylusDevice) { RoutedEvent = UIElement.PreviewMouseMoveEvent });
            }

            private void OnPreviewStylusUp(object sender, StylusEventArgs e) {
                // Up events pass canHandle false, so they are never marked handled here.
                PromoteEvent(e, () => new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left, e.StylusDevice) { RoutedEvent = UIElement.PreviewMouseUpEvent }, false);
            }

            private void OnStylusDown(object sender, StylusDownEventArgs e) {
                PromoteEvent(e, () => new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left, e.StylusDevice) { RoutedEvent = UIElement.MouseDownEvent });
            }

            private void OnStylusMove(object sender, StylusEventArgs e) {
                PromoteEvent(e, () => new MouseEventArgs(Mouse.PrimaryDevice, 0, e.StylusDevice) { RoutedEvent = UIElement.MouseMoveEvent });
            }

            private void OnStylusUp(object sender, StylusEventArgs e) {
                PromoteEvent(e, () => new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left, e.StylusDevice) { RoutedEvent = UIElement.MouseUpEvent }, false);
            }

            private void PromoteEvent(StylusEventArgs stylusArgs, Func<MouseEventArgs> createArgs, bool canHandle = true) {
                if (PromotionMode == PromotionMode.Invoke) {
                    // The mouse args are built only in Invoke mode, only while manipulation is
                    // enabled up the tree, and only when PaintInputManager.SuspendMousePromotion
                    // is false. The event goes to the stylus event's original source if that is a
                    // UIElement, otherwise to Target.
                    if (IsManipulationEnabled && !PaintInputManager.SuspendMousePromotion) {
                        var args = createArgs();
                        var sender = stylusArgs.OriginalSource as UIElement ?? Target;
                        // Queued at Input priority rather than raised at once, so the mouse event
                        // runs only after the current stylus event has finished routing.
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => {
                            sender.RaiseEvent(args);
                        }), DispatcherPriority.Input);
                    }
                    // This step does not depend on whether a mouse event was queued: with Handled
                    // set on Target, down and move stylus events are marked handled in Invoke mode
                    // even when promotion was skipped.
                    if (GetHandled(Target) && canHandle) {
                        stylusArgs.Handled = true;
                    }
                }
            }
        }
    }
}
