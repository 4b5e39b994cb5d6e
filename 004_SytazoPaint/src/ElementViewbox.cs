/*
 * Hosts one child inside a scaled ContainerVisual and keeps the scale at which the child's natural
 * size fits the size the layout gives this decorator. Arrange derives the scale from the arranged
 * size, except right after ReevaluateSize, which keeps the current scale and resets the ancestor
 * Element's Width and Height so the element follows the scaled content. Two flags carry state
 * between calls: _isEvaluating is set by ReevaluateSize and consumed by the next arrange, and
 * _isReverting makes the next ReevaluateSize only run its action. ReevaluationCallBack wires this
 * into property changes and records undo entries.
 */
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Sytazo.Mathematics;
using Sytazo.Paint.Operations;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    ///     将任意 UIElement 进行缩放布局并重新评估控件中的 Element 的大小。
    /// </summary>
    [ContentProperty(nameof(Child))]
    public sealed class ElementViewbox : Decorator
    {
        public ElementViewbox()
        {
            // The container is the only visual child, and Child is placed inside it so the
            // ScaleTransform applies to the child.
            AddVisualChild(_container);
            // The ancestor Element is looked up again each time this enters a tree.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #region 布局

        /// <summary>
        /// 取得当前缩放比例。
        /// </summary>
        public double Scale
        {
            // ReSharper disable once PossibleNullReferenceException
            get { return ((ScaleTransform)_container.Transform).ScaleX; }
            // ScaleX and ScaleY always receive the same value, so the getter can read ScaleX for
            // both.
            private set
            {
                // ReSharper disable once PossibleNullReferenceException
                ((ScaleTransform)_container.Transform).ScaleX = value;
                // ReSharper disable once PossibleNullReferenceException
                ((ScaleTransform)_container.Transform).ScaleY = value;
            }
        }

        /// <summary>
        /// 取得或设置子控件。
        /// </summary>
        public override UIElement Child
        {
            get { return _child; }
            set
            {
                if (Equals(_child, value))
                {
                    return;
                }
                // The old child leaves both the container and the logical tree before the new one
                // is added, so the container holds a single child.
                _container.Children.Remove(_child);
                RemoveLogicalChild(_child);
                _child = value;
                AddLogicalChild(value);
                _container.Children.Add(value);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _element = this.VisualAncestor<Element>();
            if (_element != null)
            {
                // Removing the handler before adding it keeps a single subscription even if Loaded
                // fires more than once.
                _element.BoundsChanged -= Element_BoundsChanged;
                _element.BoundsChanged += Element_BoundsChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_element != null)
            {
                _element.BoundsChanged -= Element_BoundsChanged;
            }
            _element = null;
        }

        #endregion

        #region VisualTree

        protected override int VisualChildrenCount
        {
            get { return 1; }

        }

        protected override Visual GetVisualChild(int index)
        {
            return _container;
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (Child != null)
                {
                    yield return Child;
                }
            }
        }

        #endregion

        #region 属性与变量

        private readonly ContainerVisual _container = new ContainerVisual
        {
            Transform = new ScaleTransform()
        };
        private UIElement _child;
        private Element _element;

        // 是否需要使用 Scale 来重新评估大小
        // 如果此属性为 false，则直接使用“取得此容器之前的大小”来重新评估大小
        private bool _isEvaluating;
        // 是否需要将当前所有的操作还原到取得此容器之前的状态
        private bool _isReverting = true;

        #endregion

        #region 测量与排列

        protected override Size MeasureOverride(Size constraint)
        {
            if (Child == null)
            {
                return new Size();
            }
            // A layout pass clears the revert flag, so a later ReevaluateSize takes the full path.
            _isReverting = false;
            // 由于此容器可能执行了缩放操作，因此子控件需要以无穷大的大小测量自身
            Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Reports the scaled natural size, capped by the constraint. For example, a 200×100
            // child at Scale 0.5 in a 300×300 constraint asks for 100×50.
            return new Size(
                Math.Min(Child.DesiredSize.Width*Scale, constraint.Width),
                Math.Min(Child.DesiredSize.Height*Scale, constraint.Height)
                );
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // 执行排列前首先需要判断是否需要进行缩放
            if (Child == null)
            {
                return arrangeSize;
            }
            // 无论如何，子控件需要排列到自己期望的位置和大小
            Child.Arrange(new Rect(Child.DesiredSize));
            // 现在获取有效的值
            var productSize = Child.DesiredSize;
            // Right after ReevaluateSize the target is the child's size at the current scale, so
            // the ratios below reproduce the same Scale. Otherwise the target is the arranged
            // size.
            var resultSize = _isEvaluating ? new Size(productSize.Width*Scale, productSize.Height*Scale) : arrangeSize;
            _isEvaluating = false;
            // 如果两者的Size都有效
            if (!Equals(productSize, new Size()) && !Equals(arrangeSize, new Size()))
            {
                // Taking the smaller ratio makes both sides fit: a 200×100 child arranged in
                // 100×100 gives 0.5 and 1, so Scale becomes 0.5.
                var scaleX = resultSize.Width/productSize.Width;
                var scaleY = resultSize.Height/productSize.Height;
                Scale = Math.Min(scaleX, scaleY);
            }
            return arrangeSize;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 在一个动作使元素的大小发生改变之前调用此方法。一般来说，只有元素本身的属性被修改、元素被移动或移除可以触发此方法接下来的动作。
        /// </summary>
        public void ReevaluateSize(Action actionThatMayChangeTheSize = null)
        {
            // 用于在不需要变换大小的情况下撤销当前所有的操作
            if (_isReverting)
            {
                // While reverting, the action runs without touching the Element's size, and only
                // one call is handled this way before the flag clears.
                _isReverting = false;
                // 没有传递动作则直接跳过
                if (actionThatMayChangeTheSize != null)
                {
                    actionThatMayChangeTheSize();
                }
                return;
            }
            var element = this.VisualAncestor<Element>();
            if (element == null)
            {
                if (actionThatMayChangeTheSize != null)
                {
                    actionThatMayChangeTheSize();
                }
                return;
            }
            // The action's exception is held so the size reset below still happens; it is then
            // rethrown with its original stack trace.
            Exception exception = null;
            try
            {
                if (actionThatMayChangeTheSize != null)
                {
                    actionThatMayChangeTheSize();
                }
            }
            catch (Exception all)
            {
                exception = all;
            }
            // NaN clears any fixed Width and Height on the Element, so its size follows the
            // content at the kept scale on the next layout.
            element.Width = double.NaN;
            element.Height = double.NaN;
            _isEvaluating = true;
            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        #endregion

        private void Element_BoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            if (Nearly.Equals(e.OldValue, e.NewValue))
            {
                 // Bounds that did not really change mark the next ReevaluateSize as revert-only.
                 _isReverting = true;
            }
        }

        #region 自动化重新评估操作

        /// <summary>
        /// 适合作为依赖属性变化的回调参数，用于设置当某个属性发生变化时的通知。
        /// </summary>
        /// <typeparam name="T">需要使用到的目标对象的类型。</typeparam>
        /// <param name="getElementViewbox">取得目标元素的 ElementViewbox 对象。</param>
        /// <param name="callback">原本需要使用的回调函数，可以为 null。</param>
        /// <returns>一个属性变化回调函数。</returns>
        public static PropertyChangedCallback ReevaluationCallBack<T>(Func<T, ElementViewbox> getElementViewbox, PropertyChangedCallback callback = null)
            where T : DependencyObject
        {
            // The original callback always runs, inside ReevaluateSize when a viewbox is found.
            // Changes made through SetValueInOperation carry IsUndoRedoing true and are not
            // recorded again. Other changes become an undo entry, and nothing is recorded when no
            // viewbox is found.
            return (d, e) =>
            {
                var target = (T) d;
                var viewbox = getElementViewbox == null ? null : getElementViewbox(target);
                if (viewbox == null)
                {
                    if (callback != null)
                    {
                        callback(d, e);
                    }
                    return;
                }
                viewbox.ReevaluateSize(() =>
                {
                    if (callback != null)
                    {
                        callback(d, e);
                    }
                });
                // ReSharper disable once PossibleNullReferenceException
                // ReSharper disable once ImplicitlyCapturedClosure
                if (!false.Equals(d.GetValue(IsUndoRedoingProperty)))
                {
                    return;
                }
                // Both actions go through SetValueInOperation, so replaying either value adds no
                // further entry to the undo-redo provider.
                var op = new ActionOperation(() => SetValueInOperation(d, e.Property, e.OldValue), () => SetValueInOperation(d, e.Property, e.NewValue));
                Board.GetUndoRedoProvider(d).Insert(op);
            };
        }

        /// <summary>
        /// 在一次操作中设置某个属性的值。
        /// </summary>
        /// <param name="d">需要设置属性的元素。</param>
        /// <param name="property">属性标识符。</param>
        /// <param name="value">要设置的属性值。</param>
        public static void SetValueInOperation(DependencyObject d, DependencyProperty property, object value)
        {
            // ReSharper disable once PossibleNullReferenceException
            d.SetValue(IsUndoRedoingProperty, true);
            // The finally block clears the marker even when the set throws, so later ordinary
            // changes are recorded again.
            try
            {
                d.SetValue(property, value);
            }
            finally
            {
                d.ClearValue(IsUndoRedoingProperty);
            }
        }

        /// <summary>
        /// 将 Viewbox 标记为属于操作的一部分。
        /// </summary>
        private static readonly DependencyProperty IsUndoRedoingProperty =
            DependencyProperty.RegisterAttached(
                "IsUndoRedoing", typeof (bool), typeof (ElementViewbox),
                new PropertyMetadata(false)
                );

        #endregion
    }
}
