/*
 * Groups and ungroups elements and navigates group nesting. It finds an element's outermost group
 * in two ways: one follows the logical Parent chain up to the element canvas, and the other walks
 * the visual tree and keeps the highest Element found below a Slide. The enumerators flatten
 * nested groups either with the group objects included or with only leaf elements, and one of them
 * honours a group's inner selection.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    public static class ElementGroupExtensions
    {
        [NotNull]
        public static GroupElement Group([NotNull] this IEnumerable<Element> elements)
        {
            var ge = new GroupElement(elements);
            ge.Group();
            return ge;
        }

        [NotNull]
        public static IList<Element> Ungroup([NotNull] this IEnumerable<Element> elements)
        {
            // Non-group elements pass through unchanged, and each group is replaced by whatever
            // its own Ungroup returns; those results are not examined again here, and the output
            // keeps input order.
            var ungroupedElements = new List<Element>();

            elements.ForEach(g =>
            {
                var e = g as GroupElement;
                if (e == null)
                {
                    ungroupedElements.Add(g);
                    return;
                }

                ungroupedElements.AddRange(e.Ungroup());
            });

            return ungroupedElements;
        }

        public static bool IsGrouped([NotNull] this Element element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            // An element whose top group is itself sits directly on the canvas or has no parent,
            // so it counts as not grouped.
            return !Equals(element, TopGroupElement(element));
        }

        #region TopGroupElement

        /// <summary>
        ///     若查找失败则返回null
        /// </summary>
        [CanBeNull]
        internal static Element TopGroupElement(this DependencyObject d)
        {
            // Searches the visual tree, unlike the Element overload, which follows the logical
            // Parent chain.
            return TopVisualAncestor<Element, Slide>(d);
        }

        [NotNull]
        public static Element TopGroupElement([NotNull] this Element element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            // Climbs Parent links until the next parent is the ElementCanvas or there is no
            // parent, then returns the last element reached. Example: a shape inside group G1,
            // which is inside group G2 on the canvas, returns G2; an element placed directly on
            // the canvas returns itself.
            for (FrameworkElement e = element;;)
            {
                var parent = e.Parent as FrameworkElement;

                if (parent is ElementCanvas)
                {
                    return (Element)e;
                }

                if (parent == null)
                {
                    return (Element)e;
                }

                e = parent;
            }
        }


        [NotNull]
        public static Element[] TopGroupElements([NotNull] this IEnumerable<Element> elements)
        {
            if (elements == null) throw new ArgumentNullException(nameof(elements));

            // Several members of one group map to the same top element; Distinct keeps a single
            // copy of each, in the order first seen.
            return elements.Select(x=> TopVisualAncestor<Element, Slide>(x))
              .Distinct().ToArray();
        }


        #endregion

        #region EnumerateDescendants

        /// <summary>
        /// Pre-order walk that yields each group before its members and recurses into nested
        /// groups. Example: [A, G(B, H(C))] yields A, G, B, H, C.
        /// </summary>
        public static IEnumerable<Element> EnumerateWithGroup([NotNull] this IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                yield return element;

                var group = element as GroupElement;
                // ReSharper disable once PossibleNullReferenceException
                if (group == null) continue;

                foreach (var descendant in EnumerateWithGroup(group.Elements))
                {
                    yield return descendant;
                }
            }
        }

        public static IEnumerable<Element> EnumerateWithGroup([NotNull] this Element element)
        {
            return EnumerateWithGroup(new[] {element});
        }

        /// <summary>
        /// Yields only non-group elements and replaces each group with its flattened members.
        /// Example: [A, G(B, H(C))] yields A, B, C, and an empty group contributes nothing.
        /// </summary>
        public static IEnumerable<Element> EnumerateInner([NotNull] this IEnumerable<Element> elements)
        {
                foreach (var element in elements)
                {
                   var container = element as GroupElement;
                    if (container == null)
                    {
                        yield return element;
                        continue;
                    }

                    // ReSharper disable once PossibleNullReferenceException
                    foreach (var flatElement in EnumerateInner(container.Elements))
                    {
                        yield return flatElement;
                    }
                }
        }

        public static IEnumerable<Element> EnumerateInner([NotNull] this Element element)
        {
            return EnumerateInner(new[] {element});
        }


        /// <summary>
        /// A non-group element yields just itself. A group with an inner selection yields only that
        /// selected element, without flattening it further. A group with no inner selection yields
        /// all of its leaf members, or the group itself when enumerateIfNoneSelected is false.
        /// </summary>
        public static IEnumerable<Element> EnumerateInnerSelection([NotNull] this Element element,
            bool enumerateIfNoneSelected = true)
        {
            var container = element as GroupElement;
            if (container == null)
            {
                yield return element;
                yield break;
            }

            if (container.InnerSelection == null)
            {
                if (enumerateIfNoneSelected)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    foreach (var flatElement in EnumerateInner(container.Elements))
                    {
                        yield return flatElement;
                    }
                }
                else
                {
                    yield return element;
                }
            }
            else
            {
                yield return container.InnerSelection;
            }
        }

        #endregion

        [CanBeNull]
        static TTarget TopVisualAncestor<TTarget, TTop>([NotNull] this DependencyObject visual)
            where TTarget : Visual
            where TTop : Visual
        {
            if (visual == null) throw new ArgumentNullException(nameof(visual));

            // result is overwritten at every TTarget met while climbing, so the outermost one
            // below the first TTop wins. The TTop itself is never returned, and if no TTarget lies
            // below it the result stays null; if no TTop exists, the walk goes all the way to the
            // tree root.
            TTarget result = default(TTarget);
            for (var current = visual; current != null; current = VisualTreeHelper.GetParent(current))
            {
                TTop top = current as TTop;

                var target = current as TTarget;
                if (top != null)
                {
                    break;
                }

                if (target != null) result = target;
            }
            return result;
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        static void VerifyElementsCanGroup(IEnumerable<Element> elements)
        {
            if (elements.Any())
            {
                // ReSharper disable once UnusedVariable
                Slide slide = Slide.GetSlide(elements.First());
            }
        }
    }
}
