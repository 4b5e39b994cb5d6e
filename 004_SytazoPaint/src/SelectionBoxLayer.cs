/*
 * Places selection visuals in two adorner layers of a slide, each holding one SelectionAdorner.
 * The inner layer is found from the slide's Canvas and the outer layer from the slide itself.
 * Callers add visuals through InnerVisuals or OuterVisuals, and the adorner's collection registers
 * each one as a visual child and remeasures. Those lists are null until TryAttach succeeds. Detach
 * removes both adorners and empties them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint
{
    internal class SelectionBoxLayer
    {
        internal bool IsAttached { get; private set; }

        private AdornerLayer _innerLayer, _outerLayer;
        private SelectionAdorner _innerAdorner, _outerAdorner;

        /// <summary>
        /// Throws when either adorner layer lookup returns null, which AdornerLayer.GetAdornerLayer
        /// does when no AdornerDecorator is above the element.
        /// </summary>
        internal void Attach(Slide slide)
        {
            if (!TryAttach(slide))
            {
                throw new ArgumentException("Cannot attach to a slide which is not on a visual tree.", nameof(slide));
            }
        }

        /// <summary>
        /// Calling this again while attached builds and adds a second pair of adorners and
        /// overwrites the fields. GetAttachedSelectionBoxLayer checks IsAttached first for that
        /// reason.
        /// </summary>
        internal bool TryAttach(Slide slide)
        {
            _innerLayer = AdornerLayer.GetAdornerLayer(slide.Canvas);
            _outerLayer = AdornerLayer.GetAdornerLayer(slide);
            if (_innerLayer == null || _outerLayer == null)
            {
                return false;
            }
            _innerAdorner = new SelectionAdorner(slide);
            _outerAdorner = new SelectionAdorner(slide);
            _innerLayer.Add(_innerAdorner);
            _outerLayer.Add(_outerAdorner);
            IsAttached = true;
            return true;
        }

        /// <summary>
        /// Must follow a successful TryAttach, because before that the layer and adorner fields are
        /// null.
        /// </summary>
        internal void Detach()
        {
            _innerLayer.Remove(_innerAdorner);
            _outerLayer.Remove(_outerAdorner);
            _innerAdorner.Children.Clear();
            _outerAdorner.Children.Clear();
            IsAttached = false;
        }

        public void UpdateLayout()
        {
            _innerAdorner?.UpdateLayout();
            _outerAdorner?.UpdateLayout();
        }

        /// <summary>
        /// Union drops duplicates by reference, so a visual in both lists appears once. The
        /// sequence is empty before the first attach.
        /// </summary>
        internal IEnumerable<Visual> Children => _innerAdorner != null && _outerAdorner != null ? _innerAdorner.Children.Union(_outerAdorner.Children) : Enumerable.Empty<Visual>();

        /// <summary>
        /// Null until the first successful attach. After Detach it still returns the same list, now
        /// emptied.
        /// </summary>
        internal IList<Visual> InnerVisuals => _innerAdorner?.Children;

        internal IList<Visual> OuterVisuals => _outerAdorner?.Children;

        private class SelectionAdorner : Adorner
        {
            public SelectionAdorner(Slide slide) : base(slide)
            {
                _children = new ChildrenCollection(this);
            }

            private readonly ChildrenCollection _children;
            internal IList<Visual> Children => _children;

            protected override int VisualChildrenCount => _children.Count;

            protected override Visual GetVisualChild(int index) => _children[index];

            /// <summary>
            /// Children are measured with unlimited space. The adorner asks for the larger of the
            /// biggest child size and the finite constraint, with an infinite constraint counted as
            /// 0. Example: a constraint of 300 x infinity and one child wanting 120 x 80 gives 300
            /// x 80.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                var childConstraint = new Size(double.PositiveInfinity, double.PositiveInfinity);

                double width = double.IsInfinity(constraint.Width) ? 0 : constraint.Width;
                double height = double.IsInfinity(constraint.Height) ? 0 : constraint.Height;

                foreach (var child in _children.OfType<UIElement>())
                {
                    child.Measure(childConstraint);
                    width = child.DesiredSize.Width > width ? child.DesiredSize.Width : width;
                    height = child.DesiredSize.Height > height ? child.DesiredSize.Height : height;
                }
                return new Size(width, height);
            }

            /// <summary>
            /// Every child gets the adorner's full rectangle at the origin, so children overlap.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                foreach (var child in _children.OfType<UIElement>())
                {
                    child.Arrange(new Rect(finalSize));
                }
                return finalSize;
            }

            /// <summary>
            /// Keeps the list and the adorner's visual children in step, so the index
            /// GetVisualChild receives matches the list order.
            /// </summary>
            private class ChildrenCollection : Collection<Visual>
            {
                private readonly SelectionAdorner _parent;

                public ChildrenCollection(SelectionAdorner parent)
                {
                    _parent = parent;
                }

                protected override void InsertItem(int index, Visual item)
                {
                    base.InsertItem(index, item);
                    _parent.AddVisualChild(item);
                    // Adding a child starts a new measure pass, so the adorner can grow to fit it.
                    _parent.InvalidateMeasure();
                }

                protected override void RemoveItem(int index)
                {
                    var item = this[index];
                    base.RemoveItem(index);
                    _parent.RemoveVisualChild(item);
                }

                protected override void SetItem(int index, Visual item)
                {
                    var oldItem = this[index];
                    _parent.RemoveVisualChild(oldItem);
                    base.SetItem(index, item);
                    _parent.AddVisualChild(item);
                }

                protected override void ClearItems()
                {
                    // Visual children are removed before the base list is cleared, while Items
                    // still holds them.
                    foreach (var item in Items)
                    {
                        _parent.RemoveVisualChild(item);
                    }
                    base.ClearItems();
                }
            }
        }
    }
}
