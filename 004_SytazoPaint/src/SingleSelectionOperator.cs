/*
 * WPF element that hosts a selection box as its child, moves it with a translate transform over
 * the selected elements' transformed bounds, and sizes itself to those bounds. An optional
 * Attachment element becomes a further visual child next to the box. OnSelectionUpdated raises
 * SelectionUpdated, resizes to the elements and lets a refreshable box redraw. Transform
 * notifications hide or restyle the box while IsTransforming is set and resynchronise it
 * afterwards. The type is marked obsolete with the error flag set, so references to it are
 * rejected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Paint.SelectionBoxs;

namespace Sytazo.Paint
{
    /// <summary>
	/// 表示一个独立选择框，用于操作一个选择框。
	/// </summary>
	[Obsolete("停用", true)]
    internal sealed class SingleSelectionOperator : FrameworkElement, ISelectionOperator, ISlideLayeredOperator, ISelectionBoxSizeLimit, IDisposable
    {
        /// <summary>
        /// Shares the base selection box attachment property; AffectsMeasure re-measures the
        /// operator, and the callback swaps the attached child.
        /// </summary>
        public static readonly DependencyProperty AttachmentProperty =
            SelectionBoxBase.AttachmentProperty.AddOwner(typeof(SingleSelectionOperator),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnAttachmentChanged));

        private readonly ISelectionBox _box;
        private readonly TranslateTransform _translate;
        private readonly UIElementCollection _children;
        // 各个自身属性基本上使用场景都是唯一的，也可以被脱离控件逻辑，所以不提供依赖项属性。
        private Rect _bounds;
        private Double _rotation;

        public SingleSelectionOperator([NotNull]ISelectionBox box)
        {
            if (box == null)
                throw new ArgumentNullException(nameof(box));
            _box = box;

            // This element is both the visual and the logical parent of the collection, so the box
            // must be a UIElement and becomes a child of the operator.
            _children = new UIElementCollection(this, this) { (UIElement)box };

            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;

            _translate = new TranslateTransform();
            // Position comes only from this transform, so layout keeps the element at the top-left
            // origin.
            RenderTransform = _translate;
        }

        /// <summary>
        /// 选择的元素列表发生改变时发生，以提供包裹选定元素的选择框。
        /// </summary>
        public event EventHandler<EventArgs> SelectionUpdated;

        /// <summary>
        /// 被操作的选择框。
        /// </summary>
        public ISelectionBox Box { get { return _box; } }

        /// <summary>
        /// 一个依赖项属性，用于挂载操作柄。
        /// </summary>
        public UIElement Attachment
        {
            get { return (UIElement)GetValue(AttachmentProperty); }
            set { SetValue(AttachmentProperty, value); }
        }

        private static void OnAttachmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (SingleSelectionOperator)d;
            var oldValue = (UIElement)e.OldValue;
            var newValue = (UIElement)e.NewValue;

            // The old attachment is removed before the new one is added, so at most one attachment
            // stays among the children.
            if (oldValue != null)
                owner._children.Remove(oldValue);
            if (newValue != null)
                owner._children.Add(newValue);
        }

        internal FrameworkElement Child { get { return (FrameworkElement)_box; } }
        #region ISelectionOperator Members
        public Rect Bounds
        {
            get { return _bounds; }
            set
            {
                // Changes within 0.01 are ignored. A size change moves the transform and requests
                // a new measure, while a pure move only updates the transform. Example: going from
                // (0,0,100,50) to (10,0,100,50) only sets X to 10.
                if (Nearly.Equals(_bounds, value, 0.01))
                    return;

                if (!Nearly.Equals(_bounds.Size, value.Size, 0.01))
                {
                    _translate.X = value.X;
                    _translate.Y = value.Y;
                    InvalidateMeasure();
                }
                else if (!Nearly.Equals(_bounds.Location, value.Location, 0.01))
                {
                    _translate.X = value.X;
                    _translate.Y = value.Y;
                }

                _bounds = value;
            }
        }

        public Double Rotation { get { return _rotation; } set { _rotation = value; } }

        Size ISelectionBoxSizeLimit.MinSize { get { return new Size(8, 8); } }

        /// <summary>
        /// Recomputed on every read from the box's current selected elements.
        /// </summary>
        public Rect ElementBounds { get { return _box.SelectedElements.TransformedBounds(); } }
        #endregion
        #region ICommandPermission Members
        // 注意：SelectedElements方法的作用和ElementsLayer一样，是支持切换，且其更新频率也在ElementsLayer中。
        IList<Element> ISelectionOperator.SelectedElements { get { return _box.SelectedElements; } }

        public Boolean IsTransforming { get; private set; }
        #endregion
        void ISelectionOperator.NotifyTransformStarted(TransformRoutedEventArgs args)
        {
            // Without a transform style, the box is hidden with opacity 0 here and shown again
            // with opacity 1 when the transform completes.
            IsTransforming = true;

            var style = Box as ISelectionTransformStyle;
            if (style != null)
                style.TransformStarted(args);
            else
                ((UIElement)Box).Opacity = 0D;
        }

        void ISelectionOperator.NotifyTransformCompleted(TransformRoutedEventArgs args)
        {
            IsTransforming = false;

            var style = Box as ISelectionTransformStyle;
            if (style != null)
                style.TransformCompleted(args);
            else
                ((UIElement)Box).Opacity = 1D;

            // Rotation is reset and the bounds are re-read from the elements, so the box matches
            // the transformed result.
            _rotation = 0D;

            OnSelectionUpdated();
        }

        public void OnSelectionUpdated()
        {
            SelectionUpdated?.Invoke(this, EventArgs.Empty);

            // Assigning through the Bounds setter means a size change also triggers a new measure.
            Bounds = ElementBounds;

            (_box as IRefreshSelectionBox)?.OnRefresh();
        }

        #region ISlideLayeredOperator Members
        protected override Int32 VisualChildrenCount { get { return _children.Count; } }

        protected override Visual GetVisualChild(Int32 index)
        {
            return _children[index];
        }

        protected override IEnumerator LogicalChildren { get { return _children.GetEnumerator(); } }
        #endregion

        protected override Size MeasureOverride(Size constraint)
        {
            // Every child is measured at the bounds size, and the operator reports that size
            // whatever the constraint.
            var size = Bounds.Size;
            _children.OfType<UIElement>().ForEach(x => { x.Measure(size); });
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = Bounds.Size;
            // Size.Empty is replaced by a 1 by 1 size, so the children are arranged in a finite
            // rectangle at the origin.
            if (size.IsEmpty)
                size = new Size(1, 1);
            _children.OfType<UIElement>().ForEach(x => { x.Arrange(new Rect(size)); });
            return size;
        }

        #region IDisposable Members
        public void Dispose()
        {
            _children.Clear();
        }
        #endregion
    }
}
