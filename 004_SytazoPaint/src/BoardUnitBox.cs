/*
 * Decorator that hosts one child inside a ContainerVisual whose ScaleTransform is bound to the
 * ancestor Board's content scale through BoardContentScaleConverter. Layout gives the child the
 * available size multiplied by the scale and reports its desired size divided by the same scale.
 * The board is found on Loaded or lazily during layout; when no usable scale exists before
 * loading, layout returns zero and re-measures once Loaded fires. A private ContentScale property
 * bound to the board's scale carries AffectsMeasure, so a scale change re-runs layout.
 */
namespace Sytazo.Paint
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Controls;
    using Sytazo.Windows;

    [ContentProperty("Child")]
    public class BoardUnitBox : Decorator
    {
        /// <summary>
        /// Registered only to receive a one-way binding to the board's ContentScale; its
        /// AffectsMeasure option makes a scale change invalidate measure.
        /// </summary>
        static readonly DependencyProperty ContentScaleProperty =
            DependencyProperty.Register("ContentScale", typeof(double), typeof(BoardUnitBox), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private Board _board;
        /// <summary>
        /// Once set by TryGetBoardScale, a later null board makes that method return false instead
        /// of searching the tree again.
        /// </summary>
        private bool _hasBinded;

        /// <summary>
        /// The only visual child; both the transform and the hosted child live on it.
        /// </summary>
        private ContainerVisual _internalVisual;

        public BoardUnitBox()
        {
            // Setting the transform first creates the container visual and adds it as a visual
            // child.
            InternalTransform = new ScaleTransform();
            // Binding on Loaded attaches the transform to the board's scale; Unloaded only drops
            // the board reference and leaves the bindings in place.
            Loaded += (sender, args) =>
            {
                _board = this.VisualAncestor<Board>();
                if (_board != null)
                    BindForScale(_board);
                InvalidateArrange();
            };
            Unloaded += (sender, args) => _board = null;
        }

        ContainerVisual InternalVisual
        {
            get
            {
                if (_internalVisual == null)
                {
                    _internalVisual = new ContainerVisual();
                    AddVisualChild(_internalVisual);
                }
                return _internalVisual;
            }
        }

        /// <summary>
        /// Setting replaces whatever child the container held, so it holds at most one element.
        /// </summary>
        UIElement InternalChild
        {
            get
            {
                var children = InternalVisual.Children;
                return children.Count == 0 ? null : children[0] as UIElement;
            }
            set
            {
                var children = InternalVisual.Children;
                if (children.Count != 0)
                    children.Clear();
                children.Add(value);
            }
        }

        ScaleTransform InternalTransform
        {
            get { return (ScaleTransform)InternalVisual.Transform; }
            set { InternalVisual.Transform = value; }
        }

        /// <summary>
        /// Updates the logical tree before swapping the visual child, and skips both when the same
        /// element is set again.
        /// </summary>
        public override UIElement Child
        {
            get { return InternalChild; }
            set
            {
                UIElement old = InternalChild;
                if (!Equals(old, value))
                {
                    RemoveLogicalChild(old);
                    if (value != null)
                        AddLogicalChild(value);

                    InternalChild = value;
                    InvalidateMeasure();
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The index is ignored because VisualChildrenCount is always 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return InternalVisual;
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (Child != null)
                    yield return InternalChild;
            }
        }

        /// <summary>
        /// Example with scale 2: available 100x50 measures the child at 200x100, and a desired
        /// 180x90 is reported as 90x45.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double scale;
            if (!TryGetBoardScale(out scale))
            {
                // Removing the handler first keeps repeated failed passes from subscribing it more
                // than once; when already loaded, layout continues with the fallback scale 1.0.
                Loaded -= OnLoadedForLayout;
                if (!IsLoaded)
                {
                    Loaded += OnLoadedForLayout;
                    return default(Size);
                }
            }
            if (InternalChild == null)
                return default(Size);
            InternalChild.Measure(new Size(availableSize.Width * scale, availableSize.Height * scale));
            var size = InternalChild.DesiredSize;
            return new Size(size.Width / scale, size.Height / scale);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double scale;
            if (!TryGetBoardScale(out scale))
            {
                Loaded -= OnLoadedForLayout;
                if (!IsLoaded)
                {
                    Loaded += OnLoadedForLayout;
                    return default(Size);
                }
            }
            if (InternalChild != null)
                InternalChild.Arrange(new Rect(0, 0, finalSize.Width * scale, finalSize.Height * scale));
            return finalSize;
        }

        /// <summary>
        /// Unsubscribes itself so the deferred re-measure happens once per failed pass.
        /// </summary>
        void OnLoadedForLayout(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoadedForLayout;
            InvalidateMeasure();
        }

        /// <summary>
        /// Returns true only when a board is known and its ContentScale is not zero; in every other
        /// case scale is left at 1.0. A board found here is accepted only if it is already loaded.
        /// </summary>
        private bool TryGetBoardScale(out double scale)
        {
            scale = 1.0;
            if (_board == null)
            {
                if (_hasBinded)
                    return false;

                _board = this.VisualAncestor<Board>();
                if (_board != null && _board.IsLoaded)
                {
                    _hasBinded = true;
                    BindForScale(_board);
                    scale = _board.ContentScale;
                    if (!Equals(scale, 0.0))
                        return true;
                    scale = 1.0;
                    return false;
                }
                return false;
            }

            scale = _board.ContentScale;
            if (!Equals(scale, 0.0))
                return true;
            scale = 1.0;
            return false;
        }

        void BindForScale(Board board)
        {
            // Both scale axes get the same one-way binding with converter parameter 1.0;
            // SetBinding replaces any earlier binding, so calling this from both Loaded and
            // TryGetBoardScale does not stack bindings.
            Action<DependencyObject, DependencyProperty> bind = (source, property) => BindingOperations.SetBinding(source, property, new Binding(Board.ContentScaleProperty.Name)
            {
                Source = board,
                Mode = BindingMode.OneWay,
                Converter = BoardContentScaleConverter.Instance,
                ConverterParameter = 1.0,
            });
            bind(InternalTransform, ScaleTransform.ScaleXProperty);
            bind(InternalTransform, ScaleTransform.ScaleYProperty);

            BindingOperations.SetBinding(this, ContentScaleProperty, new Binding(Board.ContentScaleProperty.Name)
            {
                Source = board,
                Mode = BindingMode.OneWay,
            });
        }
    }
}
