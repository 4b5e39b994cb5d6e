/*
 * Works out which transforms an element permits: an IPermittedTransform implementation wins, then
 * a TransformAttribute found on its class or a base class, then FreeRenderTransform. For a
 * sequence it intersects every element's permissions, and a fixed-ratio rule on any element clears
 * the fixed-ratio-by-default flag. A default fixed ratio on any element is kept only when no such
 * rule exists. Flipping is added when every element supports it.
 */
namespace Sytazo.Paint
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Sytazo.Diagnostics.Annotations;

    public static class PermittedTransformExtensions
    {
        public static PermittedTransforms GetPermittedTransform([NotNull] this Element element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            var iPermittedTransform = element as IPermittedTransform;
            if (iPermittedTransform != null)
            {
                return iPermittedTransform.PermittedTransform;
            }
            var attribute = (TransformAttribute)element.GetType().GetCustomAttributes(typeof(TransformAttribute), true).FirstOrDefault();
            var permitted = attribute == null ? PermittedTransforms.FreeRenderTransform : attribute.Permitted;
            // A fixed-ratio rule overrides the default flag, so both are never reported together.
            if (permitted.HasFlag(PermittedTransforms.FixedRatioFlag))
                permitted = permitted & ~PermittedTransforms.FixedRatioByDefaultFlag;
            return permitted;
        }

        /// <summary>
        /// An empty sequence yields the seed FreeRenderTransform plus FlippingFlag, because Any is
        /// false and All is true on no elements.
        /// </summary>
        public static PermittedTransforms GetPermittedTransform([NotNull] this IEnumerable<Element> elements)
        {
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            var permits = elements.Select(x => x.GetPermittedTransform()).ToArray();

            // 与操作的结果为 允许 的变换。
            var result = permits.Aggregate(PermittedTransforms.FreeRenderTransform, (current, permit) => current & permit);
            // 有一个禁止等比变换则禁止
            bool hasFixedRationRule = permits.Any(permit => permit.HasFlag(PermittedTransforms.FixedRatioFlag));
            bool hasFixedRatio = permits.Any(permit => permit.HasFlag(PermittedTransforms.FixedRatioByDefaultFlag));
            // 全部支持翻转则支持翻转
            bool supportFlipping = permits.All(permit => permit.HasFlag(PermittedTransforms.FlippingFlag));

            if (hasFixedRationRule)
            {
                result |= PermittedTransforms.FixedRatioFlag;
                result &= ~PermittedTransforms.FixedRatioByDefaultFlag;
            }
            else if (hasFixedRatio)
                result |= PermittedTransforms.FixedRatioByDefaultFlag;
            // Adding the flag after the intersection makes it present whenever every element has
            // it, whatever the seed holds.
            if (supportFlipping)
                result |= PermittedTransforms.FlippingFlag;

            return result;
        }
    }
}
