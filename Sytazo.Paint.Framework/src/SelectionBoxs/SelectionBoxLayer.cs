/*
 * Hosts selection visuals on a slide through two adorners that both adorn the slide. One is placed
 * in the adorner layer found from the slide's canvas and the other in the layer found from the
 * slide itself. TryAttach creates and adds both, and Detach removes and empties them. Callers put
 * visuals into InnerVisuals and OuterVisuals, and each adorner's collection registers those items
 * as visual children and sizes the adorner to its largest child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// 选框框体。
    /// </summary>
    public class SelectionBoxLayer
    {
        private AdornerLayer _innerLayer;
        private AdornerLayer _outerLayer;
        private SelectionAdorner _innerSelectionAdorner;
        private SelectionAdorner _outerSelectionAdorner;
        /// <summary>
        /// Becomes true only after both adorners have been added to their layers, and false after
        /// Detach.
        /// </summary>
        private bool _isAttached;
        /// <summary>
        /// 获取一个值，该值指示这个类型是否附加在页层上面。
        /// </summary>
        internal bool IsAttached
        {
            get { return _isAttached; }
            private set { _isAttached = value; }
        }

        /// <summary>
        /// 将 <see cref="SelectionBoxLayer"/> 附加到一个特定的 <see cref="Slide"/>。
        /// </summary>
        internal void Attach(Slide slide)
        {
            // Turns a failed TryAttach into an ArgumentException.
            if( !TryAttach(slide) )
                throw new ArgumentException("Cannot attach to a slide which is not on a visual tree.", nameof(slide));
        }

        /// <summary>
        /// 设置外部 SelectionAdorner 的可见性。
        /// </summary>
        public void SetOutAdornerVisibility(Visibility visiblity)
        {
            // Throws before a successful attach, when the outer adorner does not exist yet.
            if( _outerSelectionAdorner == null )
                throw new ArgumentException("OutAdorner is not attach to a slide which is not on a visual tree.", nameof(_outerLayer));
            _outerSelectionAdorner.Visibility = visiblity;
        }

        /// <summary>
        /// 适配外部 SelectionAdorner 附加到层上的透明度。
        /// </summary>
        public void SetOutAdornerOpacity(double opacity)
        {
            if( _outerSelectionAdorner == null )
                throw new ArgumentException("OutAdorner is not attach to a slide which is not on a visual tree.", nameof(_outerLayer));
            _outerSelectionAdorner.Opacity = opacity;
        }

        /// <summary>
        /// 尝试将 <see cref="SelectionBoxLayer"/> 附加到一个特定的 <see cref="Slide"/>
        /// </summary>
        internal bool TryAttach(Slide slide)
        {
            // GetAdornerLayer searches up the visual tree from the given element and returns null
            // when no adorner layer is found; the two lookups may return the same layer.
            _innerLayer = AdornerLayer.GetAdornerLayer(slide.Canvas);
            _outerLayer = AdornerLayer.GetAdornerLayer(slide);
            // Returns false before any adorner is created, so IsAttached and the adorner fields
            // keep their earlier values.
            if( _innerLayer == null  ||  _outerLayer == null )
                return false;
            // Both adorners adorn the slide itself, so they are placed relative to the slide even
            // when the inner one sits in the canvas's layer.
            _innerSelectionAdorner = new SelectionAdorner(slide);
            _outerSelectionAdorner = new SelectionAdorner(slide);
            _innerLayer.Add(_innerSelectionAdorner);
            _outerLayer.Add(_outerSelectionAdorner);
            IsAttached = true;
            return true;
        }

        /// <summary>
        /// 将 <see cref="SelectionAdorner"/> 从装饰层中移除。
        /// </summary>
        internal void Detach()
        {
            // Works on the layers and adorners directly, so it expects a prior successful attach.
            // Clearing the children also removes them from each adorner's visual tree through
            // ClearItems.
            _innerLayer.Remove(_innerSelectionAdorner);
            _outerLayer.Remove(_outerSelectionAdorner);
            _innerSelectionAdorner.Children.Clear();
            _outerSelectionAdorner.Children.Clear();
            IsAttached = false;
        }

        /// <summary>
        /// 通知 <see cref="SelectionBoxLayer"/> 布局被更新。
        /// </summary>
        public void UpdateLayout()
        {
            // The null-conditional calls make this do nothing before attach.
            _innerSelectionAdorner?.UpdateLayout();
            _outerSelectionAdorner?.UpdateLayout();
        }

        /// <summary>
        /// 获取附加的选择修饰器中的所有子元素。
        /// </summary>
        internal IEnumerable<Visual> Children
        {
            get
            {
                if( _innerSelectionAdorner != null  &&  _outerSelectionAdorner != null )
                {
                    // Yields inner visuals first, then outer ones, and drops any visual present in
                    // both; it is empty when either adorner is missing.
                    return _innerSelectionAdorner.Children.Union(_outerSelectionAdorner.Children);
                }
                return Enumerable.Empty<Visual>();
            }
        }

        /// <summary>
        /// 获取前景的视觉元素。
        /// </summary>
        public IList<Visual> InnerVisuals => _innerSelectionAdorner?.Children;

        /// <summary>
        /// 获取后景的视觉元素。
        /// </summary>
        public IList<Visual> OuterVisuals => _outerSelectionAdorner?.Children;

        #region 自定义类型

        /// <summary>
        /// 表示一类 <see cref="Adorner"/>，它装饰特定的 <see cref="Slide"/>。
        /// </summary>
        private class SelectionAdorner : Adorner
        {
            /// <summary>
            /// Linked back to this adorner so that list edits update its visual children.
            /// </summary>
            private readonly ChildrenCollection _children;

            public SelectionAdorner(Slide slide) : base(slide)
            {
                _children = new ChildrenCollection(this);
            }

            /// <summary>
            /// 获取属性选择周边的视觉元素。
            /// </summary>
            internal IList<Visual> Children => _children;


            protected override int VisualChildrenCount => _children.Count;

            protected override Visual GetVisualChild(int index)
            {
                return _children[index];
            }

            /// <summary>
            /// Children are measured with unlimited space. The result is the largest desired width
            /// and height, but never less than a finite constraint: constraint 800×∞ with children
            /// 100×50 and 900×30 gives 900×50.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                // 将测量数据传递给内部子项
                var desiredSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
                // 初始化最大宽度和高度
                var maxWidth = double.IsInfinity(constraint.Width) ? 0 : constraint.Width;
                var maxHeight = double.IsInfinity(constraint.Height) ? 0 : constraint.Height;

                foreach( var child in _children.OfType<UIElement>() )
                {
                    child.Measure(desiredSize);

                    maxWidth = child.DesiredSize.Width > maxWidth ? child.DesiredSize.Width : maxWidth;
                    maxHeight = child.DesiredSize.Height > maxHeight ? child.DesiredSize.Height : maxHeight;
                }

                return new Size(maxWidth, maxHeight);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                // 将最终坐标传递给内部子项
                foreach( var child in _children.OfType<UIElement>() )
                {
                    // Each child is arranged at the origin with the adorner's full final size.
                    child.Arrange(new Rect(finalSize));
                }
                return finalSize;
            }

            #region 自定义集合

            private class ChildrenCollection : System.Collections.ObjectModel.Collection<Visual>
            {
                private readonly SelectionAdorner _parent;

                public ChildrenCollection(SelectionAdorner parent)
                {
                    _parent = parent;
                }

                /// <summary>
                /// The item is added to the list, then made a visual child, then measure is
                /// invalidated so the adorner resizes to include it.
                /// </summary>
                protected override void InsertItem(int index, Visual item)
                {
                    base.InsertItem(index, item);
                    _parent.AddVisualChild(item);
                    _parent.InvalidateMeasure();
                }

                protected override void RemoveItem(int index)
                {
                    // The child is read before removal because the index no longer refers to it
                    // afterwards.
                    var child = this[index];
                    base.RemoveItem(index);
                    _parent.RemoveVisualChild(child);
                }

                protected override void SetItem(int index, Visual item)
                {
                    // The old visual leaves the visual tree before its replacement is added.
                    var child = this[index];
                    _parent.RemoveVisualChild(child);
                    base.SetItem(index, item);
                    _parent.AddVisualChild(item);
                }

                protected override void ClearItems()
                {
                    // Each visual is detached before the base call empties Items.
                    foreach( var child in Items )
                    {
                        _parent.RemoveVisualChild(child);
                    }
                    base.ClearItems();
                }
            }

            #endregion
        }

        #endregion
    }
}
