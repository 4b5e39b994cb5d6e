/*
 * Scales its single child uniformly inside a ContainerVisual and remembers that scale, so a
 * content change can resize the enclosing Element instead of rescaling the child. An arrange fits
 * the child's unconstrained desired size into the arranged space and stores the smaller ratio in
 * Scale. ReevaluateSize is called from property-changed callbacks built by ReevaluationCallBack.
 * It runs the change, clears the Element's fixed Width and Height, and marks the next arrange to
 * keep the current scale. The same callbacks record undo/redo operations unless the value is being
 * set by one, which is tracked with a private attached flag.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Sytazo.Documents._Operations;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework.Controls
{
    /// <inheritdoc />
    [ContentProperty("Child")]
    public sealed class ElementViewbox : Decorator
    {
        /// <inheritdoc />
        public ElementViewbox()
        {
            // The container is the only visual child; Child is added inside it and scaled by its
            // ScaleTransform.
            internalVisual = new ContainerVisual {Transform = new ScaleTransform()};
            AddVisualChild(internalVisual);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private Element element = null;
        private UIElement child;

        /// <summary>
        /// Set by ReevaluateSize; it tells the next ArrangeOverride to keep the current Scale.
        /// </summary>
        private bool arrangeHappened;
        /// <summary>
        /// Starts true. Measure clears it, and a bounds change whose old and new rects are nearly
        /// equal sets it again. While it is true, the next ReevaluateSize only runs the action.
        /// </summary>
        private bool updated = true;

        private readonly ContainerVisual internalVisual;

        /// <summary>
        /// 缩放比例。
        /// </summary>
        /// <remarks>
        /// <para>这里期望的缩放比例是从 <see cref="Child"/> 本身未缩放计算</para>
        /// </remarks>
        public double Scale
        {
            get => ((ScaleTransform) internalVisual.Transform).ScaleX;
            private set
            {
                ((ScaleTransform) internalVisual.Transform).ScaleX = value;
                ((ScaleTransform) internalVisual.Transform).ScaleY = value;
            }
        }

        /// <inheritdoc/>
        public override UIElement Child
        {
            get => child;
            set
            {
                if (Equals(child, value))
                {
                    return;
                }

                internalVisual.Children.Remove(child);
                RemoveLogicalChild(child);

                child = value;
                AddLogicalChild(value);
                internalVisual.Children.Add(value);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            element = this.VisualAncestor<Element>();
            if (element != null)
            {
                // Removing the handler first avoids a double subscription when the control loads
                // again.
                element.BoundsChanged -= Element_BoundsChanged;
                element.BoundsChanged += Element_BoundsChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (element != null)
            {
                element.BoundsChanged -= Element_BoundsChanged;
            }

            element = null;
        }

        /// <inheritdoc />
        protected override int VisualChildrenCount => 1;

        /// <inheritdoc />
        protected override Visual GetVisualChild(int index) => internalVisual;

        /// <inheritdoc />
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

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            if (Child == null)
            {
                return default(Size);
            }

            updated = false;
            // Infinite space gives the child's natural size, which Scale is worked out from.
            Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var desiredSize = Child.DesiredSize;
            // Reports the natural size multiplied by Scale, capped at the constraint.
            var width = Math.Min(desiredSize.Width * Scale, constraint.Width);
            var height = Math.Min(desiredSize.Height * Scale, constraint.Height);

            return new Size(width, height);
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Child == null)
            {
                return arrangeSize;
            }

            Child.Arrange(new Rect(Child.DesiredSize));
            var desiredSize = Child.DesiredSize;
            // Normally the arranged size drives the scale. After ReevaluateSize, the old Scale
            // applied to the new desired size is used instead, so the scale stays the same: a
            // desired 300×100 at Scale 0.5 gives 150×50, and both ratios come out at 0.5.
            var actualBeforeArrange = arrangeHappened ? new Size(desiredSize.Width * Scale, desiredSize.Height * Scale) : arrangeSize;
            arrangeHappened = false;
            // Skipped when either size is zero, so the ratios never divide by a zero width or
            // height.
            if (!Equals(desiredSize, default(Size)) && !Equals(arrangeSize, default(Size)))
            {
                var scaleW = actualBeforeArrange.Width / desiredSize.Width;
                var scaleH = actualBeforeArrange.Height / desiredSize.Height;
                // Example: a desired 200×100 arranged in 100×100 gives ratios of 0.5 and 1, so
                // Scale becomes 0.5 and the whole child fits.
                Scale = Math.Min(scaleW, scaleH);
            }

            return arrangeSize;
        }

        /// <summary>
        /// 要求重新评估大小。
        /// </summary>
        public void ReevaluateSize(Action actionThatMayChangeTheSize = null)
        {
            // A pending update is used up by one call: the action runs and no resize is requested.
            if (updated)
            {
                // Consume the update
                updated = false;

                actionThatMayChangeTheSize?.Invoke();
                return;
            }

            var elementAncestor = this.VisualAncestor<Element>();
            if (elementAncestor == null)
            {
                actionThatMayChangeTheSize?.Invoke();
                return;
            }

            // An exception from the action is held back so the ancestor resize still happens, then
            // rethrown with its original stack trace.
            Exception exception = null;
            try
            {
                actionThatMayChangeTheSize?.Invoke();
            }
            catch (Exception invokeException)
            {
                exception = invokeException;
            }

            // NaN lets the Element size to its content again on the next layout.
            elementAncestor.Width = double.NaN;
            elementAncestor.Height = double.NaN;
            arrangeHappened = true;
            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        /// <summary>
        /// 要求重新评估大小的回调方法。
        /// </summary>
        public static PropertyChangedCallback ReevaluationCallBack<T>(Func<T, ElementViewbox> getElementViewbox, PropertyChangedCallback callback = null)
            where T : DependencyObject
        {
            return (d, e) =>
            {
                // The getter maps the changed object to its viewbox; without one, the callback
                // simply runs.
                var evb = getElementViewbox?.Invoke((T) d);
                if (evb != null)
                {
                    evb.ReevaluateSize(() => { callback?.Invoke(d, e); });
                }
                else
                {
                    callback?.Invoke(d, e);
                }

                // Do not record operation if set through UndoRedo
                if (false.Equals(d.GetValue(IsUndoRedoingImpl)))
                {
                    // SetValueInOperation sets the flag, so changes made by undo or redo are not
                    // recorded again. Each operation writes OldValue back on undo and NewValue on
                    // redo.
                    Board.GetUndoRedoProvider(d).Insert(new ActionOperation(() => { SetValueInOperation(d, e.Property, e.OldValue); },
                        () => { SetValueInOperation(d, e.Property, e.NewValue); }));
                }
            };
        }

        /// <summary>
        /// 在撤消重做操作中设置值。
        /// </summary>
        public static void SetValueInOperation(DependencyObject d, DependencyProperty property, object value)
        {
            // The flag is cleared in finally, so it does not stay set when setting the value
            // throws.
            d.SetValue(IsUndoRedoingImpl, true);
            try
            {
                d.SetValue(property, value);
            }
            finally
            {
                d.ClearValue(IsUndoRedoingImpl);
            }
        }

        // UndoRedo 时禁用记录的标记
        private static readonly DependencyProperty IsUndoRedoingImpl = DependencyProperty.RegisterAttached("IsUndoRedoing", typeof(bool), typeof(ElementViewbox), new PropertyMetadata(false));

        /// <summary>
        /// Uses a tolerance of 1e-05 when comparing the old and new bounds.
        /// </summary>
        private void Element_BoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            if (Nearly.Equals(e.OldValue, e.NewValue, 1e-05))
            {
                updated = true;
            }
        }
    }
}
