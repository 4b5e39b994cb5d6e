/*
 * Turns changes of an attractive-spot rectangle, or of an element's bounds, into board
 * translations that run later on the dispatcher at Input priority.
 * AttractiveSpotDispatcherRequiring filters spot changes through HandleRule. It then builds an
 * AttractiveSpotChangedTranslator, which maps the rectangle into slide coordinates and asks the
 * calculator for a translation vector. It records which Element was involved and whether the board
 * moved. A later bounds change for that same Element is not translated again, and the area is
 * recycled at most once per period. ValidityPeriodRegister counts running translations and, when
 * the count returns to zero, clears the shared flags at Background priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    /// <summary>
    /// 通过吸附区域改变自动平移
    /// </summary>
    internal class AttractiveSpotChangedTranslator
    {
        /// <summary>
        /// 初始化 <see cref="AttractiveSpotChangedTranslator"/> 体类的新实例。
        /// </summary>
        public AttractiveSpotChangedTranslator(object sender, Rect oldValue, Rect newValue, IBoardTranslator boardAutoTranslator, BoardBoundsCalculator calculator)
        {
            _newValue = newValue;
            _boardTranslator = boardAutoTranslator;
            _calculator = calculator;

            var editor = (FrameworkElement) sender;
            // When the editor is null or not yet loaded, _continue stays false and _element stays
            // null, so OnAttractiveSpotChanged still raises OnChanged but translates nothing and
            // leaves IsTranslated null.
            if (editor is null || !editor.IsLoaded)
            {
                return;
            }

            // The Element ancestor is looked up only when Value is first read, which
            // OnBoundsChanged does when it compares elements.
            _element = new Lazy<Element>(() => { return GetElement(editor); });
            // Both corners are converted from the editor's coordinates into those of its slide, so
            // the calculator receives the spot in slide space rather than editor space.
            Point topLeft = editor.TranslatePoint(newValue.TopLeft, Slide.GetSlide(editor));
            Point bottomRight = editor.TranslatePoint(newValue.BottomRight, Slide.GetSlide(editor));
            _newValue = new Rect(topLeft, bottomRight);
            _continue = true;
        }

        /// <summary>
        /// 尝试检索 Element
        /// </summary>
        public Lazy<Element> Element
        {
            // Null when the constructor returned early, so callers must null-check it before
            // reading Value.
            get { return _element; }
        }

        /// <summary>
        /// 是否执行平移吸附区域操作
        /// </summary>
        public bool? IsTranslated
        {
            // Null until AttractiveSpotChanged runs to its end; false means the calculator
            // returned a near-zero vector, true means a non-zero vector was applied.
            get { return _isTranslated; }
            set { _isTranslated = value; }
        }

        /// <summary>
        /// 吸附区域改变
        /// </summary>
        public void OnAttractiveSpotChanged()
        {
            // OnChanged fires after the translation attempt even when nothing ran, which lets the
            // owner decrement its counter and drop this translator.
            AttractiveSpotChanged();
            OnChanged?.Invoke(this, null);
        }

        private void AttractiveSpotChanged()
        {
            if (!_continue)
            {
                return;
            }

            Rect attractiveSpot = _newValue;
            var vector = Calculator.TranslateToAttractiveSpotBounds(attractiveSpot);

            // A vector nearly equal to zero counts as no translation, and the owner uses that
            // false to decide whether to recycle the area.
            if (Nearly.Equals(vector, new Vector()))
            {
                IsTranslated = false;
            }
            else
            {
                IsTranslated = true;
            }

            // Translate is called even for a near-zero vector.
            BoardTranslator.Translate(vector);
        }

        public event EventHandler OnChanged;

        private IBoardTranslator BoardTranslator
        {
            get { return _boardTranslator; }
        }

        private BoardBoundsCalculator Calculator
        {
            get { return _calculator; }
        }

        private Element GetElement(DependencyObject editor)
        {
            // Walks up the visual tree starting at the editor itself and returns the first Element
            // found, or null after passing the root.
            while (editor is not null)
            {
                if (editor is Element element)
                {
                    return element;
                }

                editor = VisualTreeHelper.GetParent(editor);
            }

            return null;
        }

        private readonly Lazy<Element> _element;
        private bool? _isTranslated;
        private Rect _newValue;
        private readonly IBoardTranslator _boardTranslator;
        private bool _continue;
        private readonly BoardBoundsCalculator _calculator;
    }

    /// <summary>
    /// 调度判断器
    /// </summary>
    internal class AttractiveSpotDispatcherRequiring
    {
        /// <summary>
        /// 初始化 <see cref="AttractiveSpotDispatcherRequiring"/> 体类的新实例。
        /// </summary>
        /// <param name="boardTranslator"></param>
        /// <param name="calculator"></param>
        public AttractiveSpotDispatcherRequiring(IBoardTranslator boardTranslator, BoardBoundsCalculator calculator)
        {
            _boardTranslator = boardTranslator;
            _calculator = calculator;

            // Both callbacks are queued at Input priority through DispatcherRequiring rather than
            // run inside the event handlers.
            _dispatcherRequiringOfBounds =
                new DispatcherRequiring(OnBoundsChanged, System.Windows.Threading.DispatcherPriority.Input);
            _dispatcherRequiringOfAttractiveSpot =
                new DispatcherRequiring(OnAttractiveSpotChanged, System.Windows.Threading.DispatcherPriority.Input);

            // By default only the text-editor caret rule is registered; callers can add more rules
            // to HandleRule.
            HandleRule.Add(IsTextEditorCaretChanged);

            // The reset action runs once every incremented translation has reported back, ending
            // the period in which these flags suppress a bounds translation or a repeated recycle.
            _validityPeriodRegister = new ValidityPeriodRegister(() =>
            {
                _lastAttractiveSpotChanged = default;
                IsBoundsChanged = false;
                IsUsingBoundsChangedTranslator = false;
                IsUsingAttractiveSpotChangedTranslator = false;
                IsRecycledArea = false;
            });
        }

        /// <summary>
        /// 遍历处理处理规则已执行相应方法
        /// </summary>
        public List<Func<(object sender, ValueChangedRoutedEventArgs<Rect> e), bool>> HandleRule { get; } =
            new List<Func<(object sender, ValueChangedRoutedEventArgs<Rect> e), bool>>();

        /// <summary>
        /// 吸附区域改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnAttractiveSpotChangedHandler(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            if (!CanHandle(sender, e))
            {
                return;
            }

            // Marks the spot translator as active, so a bounds change handled before the reset is
            // skipped in OnBoundsChanged.
            IsUsingAttractiveSpotChangedTranslator = true;
            // Any translator still pending from an earlier event is replaced, and only the newest
            // one runs when the dispatcher callback fires.
            _attractiveSpotChangedTranslator =
                new AttractiveSpotChangedTranslator(e.Source, e.OldValue, e.NewValue, _boardTranslator, _calculator);
            _attractiveSpotChangedTranslator.OnChanged += OnAttractiveSpotChangedTranslatorChanged;

            OnAttractiveSpotChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// 已失去焦点的元素范围改变
        /// </summary>
        /// <param name="element"></param>
        /// <param name="e"></param>
        public void OnBoundsChangedHandler(Element element, ValueChangedRoutedEventArgs<Rect> e)
        {
            // There is no HandleRule check here: every bounds change builds a translator and sets
            // IsBoundsChanged, which later lets a spot change that did not translate trigger
            // recycling.
            _boundsChangedTranslator =
                new BoundsChangedTranslator(element, e.OldValue, e.NewValue, _boardTranslator, _calculator);
            _boundsChangedTranslator.OnChanged += OnBoundsChangedTranslatorChanged;
            IsBoundsChanged = true;

            OnBoundsChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// 验证器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private bool CanHandle(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // Any stops at the first rule that returns true, and an empty HandleRule rejects every
            // event.
            return HandleRule.Any(temp => temp((sender, e)));
        }

        /// <summary>
        /// 用于验证是否需要平移。
        /// </summary>
        /// <param name="arg"></param>
        private static bool IsTextEditorCaretChanged((object sender, ValueChangedRoutedEventArgs<Rect> e) arg)
        {
            var (_, e) = arg;
            // The sender is ignored; only the original source and the rectangle values decide.
            if (e.OriginalSource is TextEditor && NotNearlyEqualBetweenRect(e))
            {
                return true;
            }

            return false;

            bool NotNearlyEqualBetweenRect(ValueChangedRoutedEventArgs<Rect> rectChangedRoutedEventArgs)
            {
                Rect oldValue = rectChangedRoutedEventArgs.OldValue;
                Rect newValue = rectChangedRoutedEventArgs.NewValue;
                // Width is not compared, so a change in width alone is rejected. A height change
                // with the same top is caught through Bottom: Y 20 with height 16 gives Bottom 36,
                // while a new height of 18 gives 38.
                return !(Nearly.Equals(oldValue.X, newValue.X) &&
                         Nearly.Equals(oldValue.Y, newValue.Y) &&
                         Nearly.Equals(oldValue.Bottom, newValue.Bottom));
            }
        }

        /// <summary>
        /// 正在使用吸附区域平移
        /// </summary>
        private bool IsUsingAttractiveSpotChangedTranslator { get; set; }

        /// <summary>
        /// 已使用已失去焦点的元素改变回收区域
        /// </summary>
        private bool IsUsingBoundsChangedTranslator { get; set; }

        /// <summary>
        /// Set once the area has been recycled, so RecycleArea runs at most once until the
        /// register's reset clears it.
        /// </summary>
        private bool IsRecycledArea { get; set; }

        /// <summary>
        /// 已失去焦点的元素范围改变
        /// </summary>
        private bool IsBoundsChanged { get; set; }

        /// <summary>
        /// 吸附范围改变
        /// </summary>
        private DispatcherRequiring OnAttractiveSpotChangedDispatcherRequiring
        {
            get { return _dispatcherRequiringOfAttractiveSpot; }
        }

        private void OnAttractiveSpotChanged()
        {
            // The increment must come before the call, because OnChanged fires synchronously
            // inside it and its handler decrements the same counter.
            _validityPeriodRegister.RunIncrement();
            _attractiveSpotChangedTranslator?.OnAttractiveSpotChanged();
        }

        private void OnAttractiveSpotChangedTranslatorChanged(object s, EventArgs e)
        {
            if (_attractiveSpotChangedTranslator is null)
            {
                return;
            }

            // Remembered so that a following bounds change for the same Element is recognised as
            // part of the same edit.
            _lastAttractiveSpotChanged =
                (_attractiveSpotChangedTranslator.Element, _attractiveSpotChangedTranslator.IsTranslated);

            // The area is recycled here only when the spot did not move, a bounds change was seen,
            // no bounds translation is running and no recycle has happened yet in this period; a
            // null IsTranslated never matches.
            if (_lastAttractiveSpotChanged.IsTranslated == false && IsBoundsChanged && !IsUsingBoundsChangedTranslator &&
                !IsRecycledArea)
            {
                Vector vector = _calculator.RecycleArea();
                _boardTranslator.Translate(vector);
                IsRecycledArea = true;
            }

            _validityPeriodRegister.Decrement();
            // Later OnChanged calls return at the null check until a new spot change sets a
            // translator.
            _attractiveSpotChangedTranslator = null;
        }

        private void OnBoundsChangedTranslatorChanged(object s, EventArgs e)
        {
            // Clearing the record keeps a later bounds change from being matched against an older
            // spot change.
            _lastAttractiveSpotChanged = default;
            _validityPeriodRegister.Decrement();
        }

        private (Lazy<Element> Element, bool? IsTranslated) LastAttractiveSpotChanged
        {
            get { return _lastAttractiveSpotChanged; }
            set { _lastAttractiveSpotChanged = value; }
        }

        /// <summary>
        /// 已失去焦点的元素范围改变
        /// </summary>
        private DispatcherRequiring OnBoundsChangedDispatcherRequiring
        {
            get { return _dispatcherRequiringOfBounds; }
        }

        private void OnBoundsChanged()
        {
            var isExistInMultipleChanges = false;

            // Equality with the last spot change's Element decides whether this bounds change
            // belongs to the same edit; reading Value forces the lazy ancestor lookup.
            if (_boundsChangedTranslator?.Element is not null)
            {
                if (_lastAttractiveSpotChanged.Element?.Value?.Equals(_boundsChangedTranslator.Element) == true)
                {
                    // Either a true or a false IsTranslated marks the change as already handled,
                    // but a null one, from a translator that never ran, does not.
                    if (_lastAttractiveSpotChanged.IsTranslated == true)
                    {
                        isExistInMultipleChanges = true;
                    }
                    else if (_lastAttractiveSpotChanged.IsTranslated == false)
                    {
                        // When the spot did not move, the area is recycled here instead, at most
                        // once per period.
                        isExistInMultipleChanges = true;
                        if (!IsRecycledArea)
                        {
                            Vector vector = _calculator.RecycleArea();
                            _boardTranslator.Translate(vector);
                            IsRecycledArea = true;
                        }
                    }
                }
            }

            // A spot translation in progress or a matched element both skip the bounds
            // translation, and the record is cleared so that it applies to one bounds change only.
            if (IsUsingAttractiveSpotChangedTranslator || isExistInMultipleChanges)
            {
                _lastAttractiveSpotChanged = default;
                return;
            }

            // The flag and the increment come before the call, so the bounds translator's
            // OnChanged handler can decrement and the spot path does not recycle meanwhile.
            IsUsingBoundsChangedTranslator = true;
            _validityPeriodRegister.RunIncrement();
            _boundsChangedTranslator?.OnBoundsChanged();
        }

        private readonly IBoardTranslator _boardTranslator;
        private AttractiveSpotChangedTranslator _attractiveSpotChangedTranslator;
        private readonly DispatcherRequiring _dispatcherRequiringOfAttractiveSpot;
        private (Lazy<Element> Element, bool? IsTranslated) _lastAttractiveSpotChanged;
        private BoundsChangedTranslator _boundsChangedTranslator;
        private readonly BoardBoundsCalculator _calculator;
        private readonly DispatcherRequiring _dispatcherRequiringOfBounds;
        private readonly ValidityPeriodRegister _validityPeriodRegister;

        /// <summary>
        /// Counts translations that have started but not reported back, and schedules the reset
        /// action when the count returns to zero.
        /// </summary>
        private class ValidityPeriodRegister
        {
            public ValidityPeriodRegister(Action action)
            {
                _action = action;
            }

            public void RunIncrement()
            {
                _isIncrementRan = true;
                Interlocked.Increment(ref _counter);
            }

            public void Decrement()
            {
                // A decrement with no increment since the last reset is ignored, so extra
                // decrements after the count has reached zero do nothing.
                if (!_isIncrementRan)
                {
                    return;
                }

                Interlocked.Decrement(ref _counter);
                // Example: RunIncrement then Decrement moves the count from 0 to 1 and back to 0,
                // which clears the flag and posts the reset.
                if (_counter == 0)
                {
                    _isIncrementRan = false;
                    // Posted at Background priority, which is below Input, so the reset runs after
                    // Input-priority work already queued on the current thread's dispatcher rather
                    // than at once.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher
                        .InvokeAsync(() => { _action?.Invoke(); }, System.Windows.Threading.DispatcherPriority.Background);
                }
            }

            private bool _isIncrementRan;
            private int _counter;
            private Action _action;
        }
    }
}
