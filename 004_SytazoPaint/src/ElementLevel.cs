/*
 * Extension methods that change the stacking order of slide elements by rewriting their double
 * Level values; BringElementToFront raises levels, so higher counts as front. Each method changes
 * the levels at once and returns a ChangeLayerOperation holding the before/after pairs, so the
 * change can be undone or redone. The single-element overloads wrap the element in an array and
 * forward. The one-step moves walk the elements in level order and slot a selected element between
 * neighbours by halving gaps. The to-front and to-back moves spread the selection evenly above the
 * highest or below the lowest unselected level. Levels closer than 1e-05 sort as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供针对元素层级调整的操作。
    /// </summary>
    public static class ElementLevel
    {
        /// <summary>
        /// 将元素上移一层。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation BringElementForward([NotNull] this Slide slide, [NotNull] Element element)
        {
            return BringElementForward(slide, new[] { element });
        }

        /// <summary>
        /// 将元素下移一层。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation SendElementBackward([NotNull] this Slide slide, [NotNull] Element element)
        {
            return SendElementBackward(slide, new[] { element });
        }

        /// <summary>
        /// 将元素置顶。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation BringElementToFront([NotNull] this Slide slide, [NotNull] Element element)
        {
            return BringElementToFront(slide, new[] { element });
        }

        /// <summary>
        /// 将元素置底。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation SendElementToBack([NotNull] this Slide slide, [NotNull] Element element)
        {
            return SendElementToBack(slide, new[] { element });
        }

        /// <summary>
        /// 将元素上移一层。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation BringElementForward(this Slide slide, IEnumerable<Element> elements)
        {
            // Materialized once, because Contains is called for every slide element in the loop.
            var arrElements = elements as Element[] ?? elements.ToArray();
            var layerInfos = new List<ElementLayerChangeInfo>();
            // The walk goes from the highest level down. before holds the level of the latest
            // unselected element seen, and values holds the level just above it in the new order,
            // either an unselected level or one already assigned here; null means none has been
            // seen yet.
            double? before = null, values = null;
            foreach (var element in slide.GetSortedElements().Reverse())
            {
                if (arrElements.Contains(element))
                {
                    if (before == null && values == null)
                    {
                        // Nothing is above yet, so a selected element already on top keeps its
                        // level.
                        values = element.Level;
                    }
                    else if (values == null)
                    {
                        // Only one unselected element is above: jump over it by the selection
                        // count, which leaves room for later selected elements to be halved in
                        // below. Example: with levels 1,2,3,4 and 3 and 2 selected, the first gets
                        // 4+2=6 and the second (6-4)/2+4=5, so their order is kept above 4.
                        double newValue = before.Value + arrElements.Length;
                        values = newValue;
                        layerInfos.Add(new ElementLayerChangeInfo(element.Id, element.Level, newValue));
                        element.Level = newValue;
                    }
                    else if (before == null)
                    {
                        values = element.Level;
                    }
                    else
                    {
                        // Midpoint between the unselected level just passed and the level above
                        // it. Example: levels 1,2,3,4 with only 2 selected give before=3 and
                        // values=4, so 2 becomes 3.5, one layer up.
                        double newValue = (values.Value - before.Value) / 2 + before.Value;
                        values = newValue;
                        layerInfos.Add(new ElementLayerChangeInfo(element.Id, element.Level, newValue));
                        element.Level = newValue;
                    }
                }
                else if (before == null && values == null)
                {
                    before = element.Level;
                }
                else if (values == null)
                {
                    // Shift the window down: the previous unselected level becomes the upper bound
                    // and this one the new lower neighbour.
                    values = before;
                    before = element.Level;
                }
                else if (before == null)
                {
                    values = element.Level;
                }
                else
                {
                    values = before;
                    before = element.Level;
                }
            }
            return new ChangeLayerOperation(slide, layerInfos);
        }

        /// <summary>
        /// 将元素下移一层。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation SendElementBackward(this Slide slide, IEnumerable<Element> elements)
        {
            var arrElements = elements as Element[] ?? elements.ToArray();
            var layerInfos = new List<ElementLayerChangeInfo>();
            // Mirror of BringElementForward, walking from the lowest level up: before is the
            // latest unselected level below, and values is the level just under it in the new
            // order.
            double? before = null, values = null;
            foreach (var element in slide.GetSortedElements())
            {
                if (arrElements.Contains(element))
                {
                    if (before == null && values == null)
                    {
                        values = element.Level;
                    }
                    else if (values == null)
                    {
                        // Only one unselected element is below: drop under it by 1, or halve its
                        // level when it is 1 or less, so a positive level stays positive. Example:
                        // before=3 gives 2; before=0.8 gives 0.4.
                        double newValue = before.Value > 1 ? before.Value - 1 : before.Value / 2;
                        values = newValue;
                        layerInfos.Add(new ElementLayerChangeInfo(element.Id, element.Level, newValue));
                        element.Level = newValue;
                    }
                    else if (before == null)
                    {
                        values = element.Level;
                    }
                    else
                    {
                        // Midpoint between the unselected level just passed and the level under
                        // it; levels 1,2,3,4 with only 3 selected give before=2 and values=1, so 3
                        // becomes 1.5.
                        double newValue = (before.Value - values.Value) / 2 + values.Value;
                        values = newValue;
                        layerInfos.Add(new ElementLayerChangeInfo(element.Id, element.Level, newValue));
                        element.Level = newValue;
                    }
                }
                else if (before == null && values == null)
                {
                    before = element.Level;
                }
                else if (values == null)
                {
                    values = before;
                    before = element.Level;
                }
                else if (before == null)
                {
                    values = element.Level;
                }
                else
                {
                    values = before;
                    before = element.Level;
                }
            }
            return new ChangeLayerOperation(slide, layerInfos);
        }

        /// <summary>
        /// 将元素置顶。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation BringElementToFront(this Slide slide, IEnumerable<Element> elements)
        {
            // Materialized once so that Count, Except and Where below do not enumerate a lazy
            // source again.
            elements = elements as ICollection<Element> ?? elements.ToArray();
            // A selection as large as the canvas element count leaves no unselected level to pass,
            // so an operation with no changes is returned.
            if (elements.Count() == slide.Canvas.ElementCollection.Count)
            {
                return new ChangeLayerOperation(slide, Enumerable.Empty<ElementLayerChangeInfo>());
            }
            // Highest level among unselected elements; Except compares elements by their default
            // equality.
            double fixingMax = slide.Elements.Except(elements).Max(e => e.Level);
            var overLayerElements = elements.Where(e => e.Level > fixingMax);
            
            double step;
            Element[] movingElements;
            
            // Some selected elements already sit above every unselected one: those stay, and the
            // rest are fitted evenly into the gap below the lowest of them.
            if (overLayerElements.Any())
            {
                double movingMin = overLayerElements.Min(e => e.Level);
                movingElements = elements.Where(e => e.Level < movingMin).ToArray();
                int count = movingElements.Count() + 1;
                if (!movingElements.Any())
                {
                    // Every selected element is already in front of all the others.
                    return ChangeLayerOperation.Empty;
                }
                // count is the number of moving elements plus one, so no new level lands on either
                // bound. Example: fixingMax 5, movingMin 6 and two moving elements give step 1/3
                // and levels 5.333 and 5.667.
                step = (movingMin - fixingMax) / count;
            }
            else
            {
                movingElements = elements.ToArray();
                // No selected element is in front yet, so they are stacked one level apart,
                // starting at fixingMax + 1.
                step = 1;
            }

            int index = 0;
            var changeInfos = new ElementLayerChangeInfo[movingElements.Length];
            // Ascending order gives the lowest new level to the lowest old level, so the selection
            // keeps its internal order.
            foreach (var element in movingElements.GetSortedElements())
            {
                double level = fixingMax + (step * (index + 1));
                changeInfos[index] = new ElementLayerChangeInfo(element.Id, element.Level, level);
                index++;

                element.Level = level;
            }

            return new ChangeLayerOperation(slide, changeInfos);
        }

        /// <summary>
        /// 将元素置底。
        /// </summary>
        [NotNull]
        public static ChangeLayerOperation SendElementToBack(this Slide slide, IEnumerable<Element> elements)
        {
            elements = elements as ICollection<Element> ?? elements.ToArray();
            if (elements.Count() == slide.Canvas.ElementCollection.Count)
            {
                return new ChangeLayerOperation(slide, Enumerable.Empty<ElementLayerChangeInfo>());
            }
            // Lowest level among unselected elements; the rest of the method mirrors
            // BringElementToFront downward.
            double fixingMin = slide.Elements.Except(elements).Min(e => e.Level);
            var underLayerElements = elements.Where(e => e.Level < fixingMin);
            
            double step;
            Element[] movingElements;
            
            if (underLayerElements.Any())
            {
                double movingMax = underLayerElements.Max(e => e.Level);
                movingElements = elements.Where(e => e.Level > movingMax).ToArray();
                int count = movingElements.Count() + 1;
                if (!movingElements.Any())
                {
                    return ChangeLayerOperation.Empty;
                }
                step = (fixingMin - movingMax) / count;
            }
            else
            {
                movingElements = elements.ToArray();
                // When fixingMin is below count, the step divides it into count parts, so a
                // positive fixingMin keeps every new level above zero. Example: fixingMin 2 with
                // two moving elements gives count 3, step 2/3 and levels 1.333 and 0.667;
                // fixingMin 10 gives step 1 and levels 9 and 8.
                int count = movingElements.Length + 1;
                if (fixingMin < count)
                {
                    step = fixingMin / count;
                }
                else
                {
                    step = 1;
                }
            }

            int index = 0;
            var changeInfos = new ElementLayerChangeInfo[movingElements.Length];
            // Descending order gives the highest moving element the level nearest fixingMin, which
            // keeps the selection's order.
            foreach (var element in movingElements.GetSortedElements().Reverse())
            {
                double level = fixingMin - (step * (index + 1));
                changeInfos[index] = new ElementLayerChangeInfo(element.Id, element.Level, level);
                index++;

                element.Level = level;
            }

            return new ChangeLayerOperation(slide, changeInfos);
        }

        /// <summary>
        /// Copies the input into a new list and sorts it ascending by Level with insertion sort, so
        /// callers can change levels while they iterate the result.
        /// </summary>
        [NotNull]
        public static IList<Element> GetSortedElements([NotNull] this IEnumerable<Element> elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            var list = elements.ToList();
            SortingExtensions.Sort(list, LayerComparer.Instance, SortingAlgorithms.Insertion);
            return list;
        }

        /// <summary>
        /// Levels within 1e-05 compare as equal; otherwise the order is ascending by Level.
        /// </summary>
        private class LayerComparer : IComparer<Element>
        {
            internal static readonly LayerComparer Instance = new LayerComparer();

            int IComparer<Element>.Compare(Element left, Element right)
            {
                if (Nearly.Equals(left.Level, right.Level, 1e-05)) return 0;
                if (left.Level > right.Level) return 1;
                return -1;
            }
        }

        /// <summary>
        /// Same rule as LayerComparer in Comparison form; LayerReverseComparison swaps the
        /// arguments to sort descending.
        /// </summary>
        internal static int LayerComparison(Element left, Element right)
        {
            if (Nearly.Equals(left.Level, right.Level, 1e-05)) return 0;
            if (left.Level > right.Level) return 1;
            return -1;
        }

        internal static int LayerReverseComparison(Element left, Element right)
        {
            return LayerComparison(right, left);
        }
    }
}
