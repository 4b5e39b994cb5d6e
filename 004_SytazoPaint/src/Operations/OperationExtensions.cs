/*
 * Lets callers bracket element edits with StartOperation and EndOperation so the change becomes
 * one undo entry. StartOperation stores a delta builder in a static table keyed by a hash of the
 * element set. EndOperation takes the builder out, raises the element-changed event on the first
 * element's slide, and inserts an ElementsDeltaOperation into the undo provider of the Board
 * containing that slide. CancelOperation drops a pending builder so the matching EndOperation
 * records nothing, and DoOperation wraps start, edit and end in one call.
 */
using System.Collections.Generic;
using Sytazo.Linq;
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Sytazo.Windows;

namespace Sytazo.Paint.Operations
{
    public static class OperationExtensions
    {
        /// <summary>
        /// Pending builders, one per element set; the key ignores order, so the same elements in
        /// any order share one entry.
        /// </summary>
        private static readonly Dictionary<int, OperationDeltaBuilder> ElementDeltas =
            new Dictionary<int, OperationDeltaBuilder>();
        /// <summary>
        /// Keys whose builder was cancelled, kept until the matching EndOperation arrives and
        /// removes them.
        /// </summary>
        private static readonly HashSet<int> CanceldElementDeltas = new HashSet<int>();

        public static void StartOperation(this IEnumerable<Element> elements)
        {
            var builder = new OperationDeltaBuilder(elements);
            int hashCode = HashCodeHelper.CombineHashCode(builder.Elements);
            // Replaces any pending builder for the same set instead of letting Add throw on a
            // duplicate key.
            ElementDeltas.Remove(hashCode);
            ElementDeltas.Add(hashCode, builder);
        }

        public static void StartOperation(this Element element)
        {
            new[] {element}.StartOperation();
        }

        public static void EndOperation(this IEnumerable<Element> elements)
        {
            int hashCode = HashCodeHelper.CombineHashCode(elements);
            OperationDeltaBuilder builder;
            // Without a pending builder nothing is recorded; any cancel mark for the key is
            // removed along the way.
            if (!ElementDeltas.TryGetValue(hashCode, out builder))
            {
                if (CanceldElementDeltas.Contains(hashCode))
                {
                    CanceldElementDeltas.Remove(hashCode);
                    return;
                }
                return;
            }

            ElementDeltas.Remove(hashCode);
            var deltas = builder.ToElementDeltaArray();
            // The slide comes from the first element, so an empty set makes First throw
            // InvalidOperationException.
            var slide = GetParentSlide(builder.Elements);
            slide.RaiseElementChangedEventFinally(deltas);
            var board = GetParentBoard(slide);
            board.UndoRedoProvider.Insert(new ElementsDeltaOperation(slide, deltas));
        }

        public static void EndOperation(this Element element)
        {
            new[] {element}.EndOperation();
        }

        public static void DoOperation(this IEnumerable<Element> elements, Action<Element> operate)
        {
            // Materialized once, so Start, the edits and End all see the same elements and the
            // same key.
            var elementsArr = elements as Element[] ?? elements.ToArray();
            elementsArr.StartOperation();
            // If operate throws, EndOperation does not run and the builder stays pending until the
            // same set starts again.
            elementsArr.ForEach(operate);
            elementsArr.EndOperation();
        }

        public static void DoOperation<T>(this IEnumerable<Element> elements, Action<T> operate)
        {
            var elementsArr = elements as Element[] ?? elements.ToArray();
            elementsArr.StartOperation();
            // Every element must be a T, or Cast throws InvalidCastException during iteration.
            elementsArr.Cast<T>().ForEach(operate);
            elementsArr.EndOperation();
        }

        public static void DoOperation<T>(this IEnumerable<T> elements, Action<T> operate) where T : Element
        {
            elements.Cast<Element>().DoOperation(operate);
        }

        public static void DoOperation<T>(this Element element, Action<T> operate) where T : Element
        {
            element.StartOperation();
            operate((T) element);
            element.EndOperation();
        }

        public static void DoOperation<T>(this T element, Action<T> operate) where T : Element
        {
            ((Element) element).DoOperation(operate);
        }

        public static void DoOperation(this Element element, Action<Element> operate)
        {
            element.StartOperation();
            operate(element);
            element.EndOperation();
        }
        
        public static void CancelOperation(this IEnumerable<Element> elements)
        {
            int hashCode = HashCodeHelper.CombineHashCode(elements);
            // Only a pending operation can be cancelled; otherwise nothing is marked.
            if (ElementDeltas.ContainsKey(hashCode))
            {
                ElementDeltas.Remove(hashCode);
                CanceldElementDeltas.Add(hashCode);
            }
        }

        public static void CancelOperation(this Element element)
        {
            new[] { element }.CancelOperation();
        }

        private static Slide GetParentSlide(IEnumerable<Element> elements)
        {
            return GetParentSlide(elements.First());
        }

        private static Slide GetParentSlide(Element element)
        {
            return Slide.GetSlide(element);
        }

        private static Board GetParentBoard(Slide slide)
        {
            return slide.VisualAncestor<Board>();
        }

        /// <summary>
        /// The Conditional attribute keeps calls to this method only in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckElements(IEnumerable<Element> elements)
        {
            Slide parentSlide = GetParentSlide(elements.First());

            foreach (var element in elements)
            {
            }
        }

        private class OperationDeltaBuilder : ElementDeltaBuilder
        {
            public OperationDeltaBuilder(IEnumerable<Element> elements) : base(elements)
            {
            }
        }
    }

    public static class HashCodeHelper
    {
        /// <summary>
        /// XORs the hash codes of all non-null items, starting from 0. For example, hashes 5 and 3
        /// give 6, an empty set gives 0, and an item listed twice cancels itself out.
        /// </summary>
        public static int CombineHashCode(IEnumerable objects)
        {
            return objects.OfType<object>()
                .Aggregate(0, (previousValue, e) => previousValue ^ e.GetHashCode());
        }
    }
}
