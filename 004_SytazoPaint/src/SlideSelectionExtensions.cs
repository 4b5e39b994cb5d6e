/*
 * Stores a slide's selection state in attached properties: a lazily created SelectionBoxLayer, a
 * SortedElementCollection of selected elements, and a ReadOnlyCollection over that same collection
 * for public callers. Selection operators are the layer's children that implement
 * ISelectionOperator, and element-level queries reach them through Slide.GetSlide. Select and
 * Unselect both go through ClearAndSelect. The Try variants change nothing and return false while
 * the slide is not loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint;

namespace Sytazo.Paint
{
    public static class SlideSelectionExtensions
    {
        /// <summary>
        /// Private, so only this class can store or read the layer.
        /// </summary>
        private static readonly DependencyProperty SelectionBoxLayerProperty = DependencyProperty.RegisterAttached(
            "SelectionBoxLayer", typeof(SelectionBoxLayer), typeof(SlideSelectionExtensions), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedElementsProperty = DependencyProperty.RegisterAttached(
            "SelectedElements", typeof(SortedElementCollection), typeof(SlideSelectionExtensions), new PropertyMetadata(null));

        private static readonly DependencyProperty SelectedElementCollectionProperty = DependencyProperty.RegisterAttached(
            "SelectedElementCollection", typeof(ReadOnlyCollection<Element>), typeof(SlideSelectionExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Creates and stores the layer on demand but does not attach it.
        /// </summary>
        internal static SelectionBoxLayer GetSelectionBoxLayer(this Slide slide)
        {
            var layer = (SelectionBoxLayer)slide.GetValue(SelectionBoxLayerProperty);
            if (layer == null)
            {
                layer = new SelectionBoxLayer();
                slide.SetValue(SelectionBoxLayerProperty, layer);
            }
            return layer;
        }

        public static IEnumerable<ISelectionOperator> GetSelectionOperators(this Slide slide)
        {
            // Reads the property directly so that querying never creates a layer. No layer means
            // no operators.
            var layer = (SelectionBoxLayer)slide.GetValue(SelectionBoxLayerProperty);
            if (layer == null)
            {
                return Enumerable.Empty<ISelectionOperator>();
            }
            return layer.Children.OfType<ISelectionOperator>();
        }

        /// <summary>
        /// Attaches on first use and returns null when the slide has no adorner layer yet. The
        /// layer stays stored even then, so a later call retries the attach.
        /// </summary>
        [CanBeNull]
        internal static SelectionBoxLayer GetAttachedSelectionBoxLayer(this Slide slide)
        {
            var layer = slide.GetSelectionBoxLayer();
            if (!layer.IsAttached && !layer.TryAttach(slide))
            {
                return null;
            }
            return layer;
        }

        /// <summary>
        /// Only an empty layer is removed; any visual left in either adorner keeps it. The property
        /// is cleared even when the layer was never attached, so the next GetSelectionBoxLayer
        /// builds a new one.
        /// </summary>
        internal static void DetachSelectionBoxLayerWhenEmpty(this Slide slide)
        {
            var layer = (SelectionBoxLayer)slide.GetValue(SelectionBoxLayerProperty);
            if (layer == null)
            {
                return;
            }
            if (layer.Children.Any())
            {
                return;
            }
            if (layer.IsAttached)
            {
                layer.Detach();
            }
            slide.ClearValue(SelectionBoxLayerProperty);
        }

        /// <summary>
        /// True when any operator whose selection contains the element reports IsTransforming.
        /// False for an element with no slide or with no operator holding it.
        /// </summary>
        public static bool GetIsTransforming(this Element element)
        {
            var slide = Slide.GetSlide(element);
            if (slide == null)
            {
                return false;
            }
            return slide.GetSelectionOperators().Where(x => x.SelectedElements.Contains(element)).Any(x => x.IsTransforming);
        }

        public static bool GetIsSelected(this Element element)
        {
            var slide = Slide.GetSlide(element);
            return slide != null && slide.SelectedElements().Contains(element);
        }

        /// <summary>
        /// First throws InvalidOperationException when no operator contains the element. Null is
        /// returned only when the element has no slide.
        /// </summary>
        internal static ISelectionOperator GetContainingOperator(this Element element)
        {
            var slide = Slide.GetSlide(element);
            return slide?.GetSelectionOperators().First(x => x.SelectedElements.Contains(element));
        }

        /// <summary>
        /// Both properties are set together, so the internal collection and the read-only wrapper
        /// always refer to one list. GetSelectedElements does the same when it is called first.
        /// </summary>
        internal static SortedElementCollection SelectedElements(this Slide slide)
        {
            var collection = (SortedElementCollection)slide.GetValue(SelectedElementsProperty);
            if (collection == null)
            {
                collection = new SortedElementCollection();
                slide.SetValue(SelectedElementsProperty, collection);
                slide.SetValue(SelectedElementCollectionProperty, new ReadOnlyCollection<Element>(collection));
            }
            return collection;
        }

        /// <summary>
        /// The wrapper is a live view, so later changes to the selection show through it.
        /// </summary>
        public static ReadOnlyCollection<Element> GetSelectedElements(this Slide slide)
        {
            var collection = (ReadOnlyCollection<Element>)slide.GetValue(SelectedElementCollectionProperty);
            if (collection == null)
            {
                var selectedCollection = new SortedElementCollection();
                collection = new ReadOnlyCollection<Element>(selectedCollection);
                slide.SetValue(SelectedElementsProperty, selectedCollection);
                slide.SetValue(SelectedElementCollectionProperty, collection);
            }
            return collection;
        }

        public static ReadOnlyCollection<Element> GetOriginSelectedElements(this Slide slide)
            => slide.SelectedElements().Origin;

        /// <summary>
        /// Arrays are passed on as they are. Other sequences are copied into an array first, so
        /// ClearAndSelect gets a fixed set.
        /// </summary>
        public static void Select(this Slide slide, IEnumerable<Element> elements)
            => slide.ClearAndSelect(elements as Element[] ?? elements.ToArray());

        public static void Unselect(this Slide slide) => slide.ClearAndSelect(new Element[0]);

        /// <summary>
        /// Returns false without touching the selection when the slide is not loaded.
        /// </summary>
        public static bool TrySelect(this Slide slide, IEnumerable<Element> elements)
        {
            if (slide.IsLoaded)
            {
                slide.Select(elements);
                return true;
            }
            return false;
        }

        public static bool TryUnselect(this Slide slide)
        {
            if (slide.IsLoaded)
            {
                slide.Unselect();
                return true;
            }
            return false;
        }
    }
}
