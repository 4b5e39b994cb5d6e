/*
 * Keeps the stacking order of slide elements. Each element stores a double layer value in an
 * extension created on first access, and elements are ordered by that value. A move rewrites one
 * element's layer so it sits between its new neighbours. Then every element on the slide gets a
 * Panel z-index from its sorted rank. Group operations use the slide of the first element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;
using Sytazo.Windows.Trees;

namespace Sytazo.Paint
{
    public static partial class ElementLayerExtensions
    {
        /// <summary>
        /// Reading or writing a layer adds an ElementLayerExtension to the element when none
        /// exists, so even GetLayer changes the collection on its first call. A null element throws
        /// NullReferenceException.
        /// </summary>
        private static ElementLayerExtension GetLayerExtension(this IElement element)
        {
            if (element == null)
            {
                throw new NullReferenceException("element");
            }

            var extension = element.Extensions.OfType<ElementLayerExtension>().FirstOrDefault();
            if (extension == null)
            {
                extension = new ElementLayerExtension();
                element.Extensions.Add(extension);
            }
            return extension;
        }

        /// <summary>
        /// 获取图层参数
        /// </summary>
        public static double GetLayer(this IElement element)
        {
            if (element == null)
            {
                throw new NullReferenceException("element");
            }
            return element.GetLayerExtension().Layer;
        }

        /// <summary>
        /// 设置图层参数
        /// </summary>
        public static void SetLayer(this IElement element, double value)
        {
            if (element == null)
            {
                throw new NullReferenceException("element");
            }
            element.GetLayerExtension().Layer = value;
        }

        /// <summary>
        /// 二维管理的变量名叫做slide。
        /// 方法解释：寻找该元素所在的slide。
        /// 注意：第一步不要用Parent，因为支持一般的UIElement，会有在card上面。
        /// </summary>
        [NotNull]
        private static Slide FindSlide([NotNull] this IElement element)
        {
            // The element must be a UIElement. When no Slide is found among its visual ancestors,
            // this throws InvalidOperationException instead of returning null.
            Slide slide = ((System.Windows.UIElement)element).FindVisualAncestor<Slide>();
            if (slide == null)
            {
                throw new InvalidOperationException("选中的元素不在任何 Slide 上，无法进行调整层级操作。");
            }
            return slide;
        }

        /// <summary>
        /// 寻找Collection的Slide包装（寻找集合内第一个元素的slide包装）
        /// </summary>
        [NotNull]
        private static Slide FindSlide([NotNull] this IEnumerable<IElement> elements)
        {
            // Only the first element is checked, so all elements are taken to share its slide. An
            // empty sequence makes First throw InvalidOperationException.
            return elements.First().FindSlide();
        }

        /// <summary>
        /// 获取Slide内的子元素数
        /// </summary>
        private static int GetChildrenCount(Slide slide)
        {
            // Counts every element on the slide. Callers pass this count as an offset large enough
            // that MoveElement clamps it to the top or bottom index.
            return slide.Elements.Count();
        }

        /// <summary>
        /// 单层元素往上一层
        /// </summary>
        public static bool PromoteLayer(this IElement element)
        {
            return element.MoveElement(1);
        }

        /// <summary>
        /// 组元素往上一层
        /// </summary>
        public static bool PromoteLayer(this IEnumerable<IElement> elements)
        {
            return MoveElements(elements, 1);
        }

        /// <summary>
        /// 单层元素往下一层
        /// </summary>
        public static bool DemoteLayer(this IElement element)
        {
            return element.MoveElement(-1);
        }

        /// <summary>
        /// 组元素往下一层
        /// </summary>
        public static bool DemoteLayer(this IEnumerable<IElement> elements)
        {
            return MoveElements(elements, -1);
        }

        /// <summary>
        /// 单层元素在目标层之后
        /// </summary>
        public static bool MoveAfter(this IElement element, IElement target)
        {
            // Example: sorted [A, B, C, D] with D moved after B gives an offset of 1 - 3 = -2. D
            // then lands at index 1, with a layer halfway between A and B, just beneath B. A
            // target at or above the element gives an offset of 0 or more, and nothing moves.
            var elements = element.FindSlide().GetSortedElements().ToList();
            var offset = elements.IndexOf(target) - elements.IndexOf(element);
            if (offset >= 0)
            {
                return false;
            }
            return element.MoveElement(offset);
        }

        /// <summary>
        /// 单层元素移到最前
        /// </summary>
        public static bool PromoteToTopLayer(this IElement element)
        {
            // An offset equal to the element count is always past the last index, so MoveElement
            // clamps it to the top. The negative count below clamps to 0, the bottom.
            return element.MoveElement(GetChildrenCount(element.FindSlide()));
        }

        /// <summary>
        /// 组元素移到最前
        /// </summary>
        public static bool PromoteToTopLayer(this IEnumerable<IElement> elements)
        {
            return MoveElements(elements, GetChildrenCount(elements.FindSlide()));
        }

        /// <summary>
        /// 单层元素移到最后
        /// </summary>
        public static bool DemoteToBottomLayer(this IElement element)
        {
            return element.MoveElement(-GetChildrenCount(element.FindSlide()));
        }

        /// <summary>
        /// 组元素移到最后
        /// </summary>
        public static bool DemoteToBottomLayer(this IEnumerable<IElement> elements)
        {
            return MoveElements(elements, -GetChildrenCount(elements.FindSlide()));
        }

        /// <summary>
        /// set多个元素的层级
        /// </summary>
        public static bool SetSameLayer(this IEnumerable<IElement> elements)
        {
            // Fewer than two elements return false. Walking from the second-highest selected
            // element downward, each one is moved directly beneath the next higher one, so the
            // selection ends up contiguous just below its topmost member.
            if (elements.Count() < 2)
            {
                return false;
            }
            var all = elements.FindSlide().GetSortedElements().ToArray();
            var selected = elements.OrderBy(x => x.GetLayer()).ToArray();

            var moved = false;
            for (int i = selected.Length - 2; i >= 0; i--)
            {
                var target = selected[i];
                var next = selected[i + 1];
                all = elements.FindSlide().GetSortedElements().ToArray();
                var pos = all.FirstIndexOf(x => target == x);
                // Example: target at 2 and next at 7 gives an offset of 4, so target lands at
                // index 6, directly below next. Positions are re-read from the slide before each
                // move.
                var offset = all.FirstIndexOf(x => next == x) - pos - 1;
                // The move is evaluated first so that it runs on every pass. The moved flag
                // records whether any step changed the order.
                moved = target.MoveElement(offset) || moved;
            }

            return moved;
        }

        /// <summary>
        /// 根据Layer参数排序后的ISlideElement对象集合
        /// </summary>
        public static IEnumerable<IElement> GetSortedElements(this Slide slide)
        {
            // Sorts by layer in ascending order, so index 0 is the bottom. OrderBy is stable, so
            // equal layers keep the slide's collection order.
            return slide.Elements.OrderBy(x => x.GetLayer());
        }

        /// <summary>
        /// 根据Layer参数排序后的ISlideElement对象集合
        /// </summary>
        public static IEnumerable<IElement> GetSortedElements(this IEnumerable<IElement> elements)
        {
            return elements.OrderBy(x => x.GetLayer());
        }

        /// <summary>
        /// 判断目标元素在Slide上的排序位置
        /// </summary>
        public static int GetRank(Slide slide, IElement element)
        {
            return slide.GetSortedElements().ToList().IndexOf(element);
        }

        /// <summary>
        /// 在面板上移动元素
        /// </summary>
        private static bool MoveElement(this IElement element, int offset)
        {
            // Returns false for a zero offset, for an element not on the slide, or when the
            // clamped target equals the current position.
            if (offset == 0)
            {
                return false;
            }
            var elements = element.FindSlide().GetSortedElements().ToList();
            var pos = elements.IndexOf(element);
            if (pos < 0)
            {
                return false;
            }
            var target = pos + offset;
            if (target < 0)
            {
                target = 0;
            }
            if (target > elements.Count - 1)
            {
                target = elements.Count - 1;
            }
            if (pos == target)
            {
                return false;
            }

            // Example: layers [0, 1, 2, 3] with the element at 0 and offset 1 give target 1, so
            // the new layer is (1 + 2) / 2 = 1.5. With offset 5 the target clamps to 3 and the
            // layer becomes 3 + 1 = 4. Moving down mirrors this, using the lower neighbour or the
            // target's layer minus 1.
            if (offset > 0)
            {
                double layer;
                var index = target + 1;
                if (index > elements.Count - 1)
                {
                    layer = elements.ElementAt(target).GetLayer() + 1;
                }
                else
                {
                    layer = (elements.ElementAt(target).GetLayer() + elements.ElementAt(index).GetLayer()) / 2;
                }
                element.SetLayer(layer);
            }
            else
            {
                double layer;
                var index = target - 1;
                if (index < 0)
                {
                    layer = elements.ElementAt(target).GetLayer() - 1;
                }
                else
                {
                    layer = (elements.ElementAt(target).GetLayer() + elements.ElementAt(index).GetLayer()) / 2;
                }
                element.SetLayer(layer);
            }

            // The list is reordered to match the new layer, so the z-index pass uses the final
            // order without sorting again.
            elements.Remove(element);
            elements.Insert(target, element);

            for (int i = 0; i < elements.Count; i++)
            {
                // Z-indexes run from -Count up to -1 by rank. With four elements, the bottom gets
                // -4 and the top gets -1. Every element is renumbered, not only the one that
                // moved.
                System.Windows.Controls.Panel.SetZIndex((System.Windows.UIElement)elements[i], i - elements.Count);
            }

            return true;
        }
    }
}
