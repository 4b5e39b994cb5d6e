/*
 * Gives length aligners a snapshot, taken at prepare time, of the bounds of the other elements
 * they can match against. When exactly one element is being operated on, the static elements pass
 * through the overridable Filter. Each remaining element's outer bounds are read and checked,
 * converted to IntegerPreciseRect and stored read-only in ElementBoundsList. With zero or several
 * operated elements the list is empty, so subclasses find nothing to align with. The list is
 * replaced on every prepare.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    ///     长度对齐器的基类。
    /// </summary>
    public abstract class LengthAligner : AlignerBase
    {
        /// <summary>
        ///     获取元素边界列表。
        /// </summary>
        protected ReadOnlyCollection<IntegerPreciseRect> ElementBoundsList { get; private set; }

        /// <inheritdoc />
        protected sealed override void PrepairCore(Slide slide, ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            // 多选时不需要进行对齐
            IList<IntegerPreciseRect> list = operatingElements.Count == 1
                ? Filter(staticElements, operatingElements)
                    .Select(x => GetAndCheckBounds(x))
                    .Select(x => PreciseFactory.Convert(x))
                    .ToList() :
                new IntegerPreciseRect[0];

            // 构造一次性准备数据，后面使用者不需要关心如何进行转换
            ElementBoundsList = new ReadOnlyCollection<IntegerPreciseRect>(list);
        }

        private Rect GetAndCheckBounds(Element element)
        {
            var bounds = element.Outline.GetExternalBounds(false);

            // A zero width makes the two top corners equal, and a zero height makes the two bottom
            // corners equal.
            if (bounds.IsEmpty || bounds.TopLeft.Equals(bounds.TopRight) ||
                bounds.BottomLeft.Equals(bounds.BottomRight))
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException(
                        $"仅Debug下抛出，当前画布中存在宽或高非法的元素，" +
                        $" 类型 {element?.GetType()}, 宽 {bounds.Width} 高 {bounds.Height}");
                }

                // Outside debug builds the problem is only traced as an error, and the bad bounds
                // are still returned and added to the list.
                Diagnostics.Trace.Tracer.Error($"存在宽或高非法的元素，" +
                                               $" 类型为 {element?.GetType()}, ({bounds.Left},{bounds.Top}), {bounds.Width} * {bounds.Height}");
            }

            return bounds;
        }

        /// <summary>
        ///     过滤要对齐的元素。
        /// </summary>
        /// <param name="staticElements">静态元素（即未选中的元素）列表。</param>
        /// <param name="operatingElements">操作元素（即选中的元素）列表。</param>
        /// <returns>过滤后的静态元素。</returns>
        protected virtual IEnumerable<Element> Filter(ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            // The default keeps every static element. Subclasses override this to narrow the
            // candidates and can inspect the operated element to decide.
            return staticElements;
        }
    }
}
