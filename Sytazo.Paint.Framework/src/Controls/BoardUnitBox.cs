/*
 * Hosts one child and lays it out in the pixel space of the nearest Board ancestor, then shrinks
 * it back so it fills the same board units at any ContentScale. Measure and arrange multiply the
 * available space by the board scale before passing it to the child, and divide the child's
 * desired size back down. Meanwhile the ScaleTransform on the inner ContainerVisual is bound to 1
 * / scale through BoardContentScaleConverter. The board is found lazily, either in the Loaded
 * handler or during the first layout pass, and a hidden binding to the raw scale re-runs measure
 * whenever the board zooms.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework.Controls
{
    /// <inheritdoc />
    [ContentProperty("Child")]
    public class BoardUnitBox : Decorator
    {
        /// <summary>
        /// This private property is bound to Board.ContentScale. AffectsMeasure makes every scale
        /// change start a new measure pass.
        /// </summary>
        private static readonly DependencyProperty ContentScalePropertyToBind = DependencyProperty.Register("ContentScale", typeof(double), typeof(BoardUnitBox), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <inheritdoc />
        public BoardUnitBox()
        {
            // Reading InternalVisual here creates the container and registers it as the visual
            // child; the transform set on it is later bound to the board scale.
            InternalTransform = new ScaleTransform();
            Loaded += (sender, args) =>
            {
                // The board is looked up again on every load because Unloaded clears the cached
                // reference.
                board = this.VisualAncestor<Board>();
                if (board != null)
                {
                    BindForScale(board);
                }

                // Lets a layout pass that ran before load use the real scale.
                InvalidateArrange();
            };
            Unloaded += (sender, args) => { board = null; };
        }

        private Board board;
        /// <summary>
        /// Set once a loaded Board has been found during layout. While it stays set and board is
        /// null (after Unloaded), TryGetBoardScale returns false without walking the tree again
        /// until the Loaded handler finds the board.
        /// </summary>
        private bool isBoardAncestorFoundAndLoaded;
        private ContainerVisual internalVisual;

        /// <summary>
        /// Created on first access and registered with AddVisualChild, so it is the one visual
        /// child that GetVisualChild reports; the real child lives inside its Children.
        /// </summary>
        private ContainerVisual InternalVisual
        {
            get
            {
                if (internalVisual == null)
                {
                    internalVisual = new ContainerVisual();
                    AddVisualChild(internalVisual);
                }

                return internalVisual;
            }
        }

        private UIElement InternalChild
        {
            get
            {
                var internalVisualChildren = InternalVisual.Children;
                return internalVisualChildren.Count > 0 ? internalVisualChildren[0] as UIElement : null;
            }

            // Clearing before adding keeps at most one element in the container.
            set
            {
                var internalVisualChildren = InternalVisual.Children;
                if (internalVisualChildren.Count > 0)
                {
                    internalVisualChildren.Clear();
                }

                internalVisualChildren.Add(value);
            }
        }

        private ScaleTransform InternalTransform
        {
            get { return (ScaleTransform) InternalVisual.Transform; }
            set { InternalVisual.Transform = value; }
        }

        /// <inheritdoc />
        public override UIElement Child
        {
            get { return InternalChild; }
            set
            {
                var old = InternalChild;
                // Logical and visual registration happen only on a real change, so assigning the
                // same child twice does nothing.
                if (!Equals(old, value))
                {
                    RemoveLogicalChild(old);

                    // Equals 自动处理了 null
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (value != null)
                    {
                        AddLogicalChild(value);
                    }

                    InternalChild = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <inheritdoc />
        protected override int VisualChildrenCount => 1;

        /// <inheritdoc />
        protected override Visual GetVisualChild(int index)
        {
            return InternalVisual;
        }

        /// <inheritdoc />
        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (Child != null)
                {
                    yield return InternalChild;
                }
            }
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size availableSize)
        {
            // With no usable scale before load, measuring is postponed: it returns a zero size and
            // measures again once Loaded fires. Removing the handler first stops repeated passes
            // from subscribing it more than once. If the control is already loaded, layout goes on
            // with scale 1.
            if (!TryGetBoardScale(out var scale))
            {
                Loaded -= OnLoadedForLayout;
                if (!IsLoaded)
                {
                    Loaded += OnLoadedForLayout;
                    return default(Size);
                }
            }

            if (InternalChild == null)
            {
                return default(Size);
            }

            // Example: at scale 2 with 100×50 available, the child is measured in 200×100; a
            // desired size of 200×80 is reported as 100×40, which matches what the 0.5 transform
            // draws.
            InternalChild.Measure(new Size(availableSize.Width * scale, availableSize.Height * scale));
            var size = InternalChild.DesiredSize;
            return new Size(size.Width / scale, size.Height / scale);
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!TryGetBoardScale(out var scale))
            {
                Loaded -= OnLoadedForLayout;
                if (!IsLoaded)
                {
                    Loaded += OnLoadedForLayout;
                    return default(Size);
                }
            }

            if (InternalChild == null)
            {
                return finalSize;
            }

            // The child is arranged in scaled pixels, and the 1 / scale transform brings it back
            // to finalSize on screen.
            InternalChild.Arrange(new Rect(0, 0, finalSize.Width * scale, finalSize.Height * scale));
            return finalSize;
        }

        /// <summary>
        /// Runs once: it unsubscribes itself so a later reload does not cause an extra measure.
        /// </summary>
        private void OnLoadedForLayout(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoadedForLayout;
            InvalidateMeasure();
        }

        /// <summary>
        /// Returns true only for a nonzero ContentScale. Every false path leaves scale at 1 so
        /// callers can still lay out, and a zero scale from the board is also reported as false.
        /// </summary>
        private bool TryGetBoardScale(out double scale)
        {
            scale = 1;
            if (board == null)
            {
                if (isBoardAncestorFoundAndLoaded)
                {
                    return false;
                }

                board = this.VisualAncestor<Board>();
                if (board != null && board.IsLoaded)
                {
                    isBoardAncestorFoundAndLoaded = true;
                    BindForScale(board);
                    scale = board.ContentScale;
                    if (!scale.Equals(0))
                    {
                        return true;
                    }

                    scale = 1;
                    return false;
                }

                return false;
            }

            scale = board.ContentScale;
            if (!scale.Equals(0))
            {
                return true;
            }

            scale = 1;
            return false;
        }

        private void BindForScale(Board board)
        {
            void BindScale(DependencyObject source, DependencyProperty property)
            {
                BindingOperations.SetBinding(source, property,
                    new Binding(Board.ContentScaleProperty.Name)
                    {
                        Source = board, Mode = BindingMode.OneWay, Converter = BoardContentScaleConverter.Instance, ConverterParameter = 1.0
                    });
            }

            // In debug design mode no bindings are made, so the transform stays at identity.
            if (DebuggingProperties.IsDebug && DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Both axes get the parameter 1.0, so the converter yields 1.0 / ContentScale.
            BindScale(InternalTransform, ScaleTransform.ScaleXProperty);
            BindScale(InternalTransform, ScaleTransform.ScaleYProperty);
            // The raw scale is bound without a converter. It serves only to trigger measure when
            // the scale changes.
            BindingOperations.SetBinding(this, ContentScalePropertyToBind,
                new Binding(Board.ContentScaleProperty.Name)
                {
                    Source = board, Mode = BindingMode.OneWay
                });
        }
    }
}
