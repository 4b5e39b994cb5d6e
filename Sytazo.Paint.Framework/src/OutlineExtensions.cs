/*
 * Computes bounds for slide content: the union of element outline bounds, and a slide's visible
 * area. The visible area is the slide's own rectangle when the slide or an ancestor up to the
 * nearest SlideViewbox clips to bounds. Otherwise it is that rectangle widened to cover every
 * element outline. Clipping is found by walking the visual tree upward from the slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public static class OutlineExtensions
    {
        public static Rect GetOutlineExternalBounds(this IEnumerable<Element> elements, bool includeOutlineThickness = true)
        {
            if (elements is null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // Rect.Empty is the seed: uniting it with a rectangle yields that rectangle, and an
            // empty sequence returns Rect.Empty.
            var bounds = Rect.Empty;

            foreach (var element in elements)
            {
                bounds.Union(element.Outline.GetExternalBounds(includeOutlineThickness));
            }

            return bounds;
        }

        /// <summary>
        /// 获取当前幻灯片中全部 <see cref="Element"/> 视觉上可见的边界。
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static Rect GetVisibleBoundsWithAllElements(this Slide slide)
        {
            double width = slide.Width;
            double height = slide.Height;

            // A NaN size falls back to the laid-out ActualWidth or ActualHeight.
            if (double.IsNaN(width))
            {
                width = slide.ActualWidth;
            }

            if (double.IsNaN(height))
            {
                height = slide.ActualHeight;
            }

            if (slide.GetClipToBoundsHierarchy())
            {
                return new Rect(0, 0, width, height);
            }

            var containerBounds = new Rect(0, 0, width, height);
            // Outline thickness is left out here. Example: a 100 by 100 slide with an element
            // outline spanning (-10,20) to (50,60) gives (-10,0,110,100).
            var elementsBounds = GetOutlineExternalBounds(slide.Elements, false);

            containerBounds.Union(elementsBounds);
            return containerBounds;
        }

        /// <summary>
        /// 判断指定的 Slide 其视觉上 Hierarchy 是否设置 IsClipToBounds。
        /// </summary>
        /// <param name="slide"></param>
        public static bool GetClipToBoundsHierarchy(this Slide slide)
        {
            return slide.DetectAncestorExistInRange<UIElement, Slide, SlideViewbox>(x => x.ClipToBounds);
        }

        private static bool DetectAncestorExistInRange<T, TDeep, TShallow>(this TDeep child, Func<T, bool> predicate)
            where T : Visual
            where TDeep : Visual
            where TShallow : Visual
        {
            foreach (var result in VisualAncestorRange<TDeep, TShallow>(child))
            {
                if (result is T current && predicate(current))
                {
                    return true;
                }
            }

            return false;
        }

        private static IEnumerable<Visual> VisualAncestorRange<TDeep, TShallow>(this TDeep child)
            where TDeep : Visual
            where TShallow : Visual
        {
            // The starting element is yielded first, then each parent; the first TShallow is still
            // yielded before stopping, and without one the walk runs to the root.
            for (Visual visual = child; visual != null; visual = VisualTreeHelper.GetParent(visual) as Visual)
            {
                yield return visual;

                // 特别注意：深层的优先级高
                if (visual is TShallow)
                {
                    yield break;
                }
            }
        }
    }
}
