/*
 * Works out which transforms an element, or a group of elements, allows, using an
 * IPermittedTransform implementation or a TransformAttribute on the element's class.
 * PermittedTransforms is treated as a set of bits. The single-element method picks a source and,
 * on the attribute path, clears KeepRatioFlag whenever FixedRatioFlag is set. The collection
 * method intersects the members' sets, then adds back the restriction flags carried by any member.
 * ContainsValue is the bit test both methods use.
 */
using System;
using System.Linq;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一个形变的特征，设置目前允许的形变。
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TransformAttribute : Attribute
    {
        /// <summary>
        /// 表示允许的变换。
        /// </summary>
        public PermittedTransforms Permitted { get; set; }

        public TransformAttribute(PermittedTransforms permitted)
        {
            Permitted = permitted;
        }
    }

    /// <summary>
    /// 元素允许形变拓展方法
    /// </summary>
    public static class PermittedTransformExtensions
    {
        /// <summary>
        /// 获取一个元素的允许形变样式
        /// </summary>
        /// <param name="element">元素</param>
        /// <returns>元素的允许形变样式</returns>
        [Pure]
        public static PermittedTransforms GetPermittedTransform([NotNull] this IElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            // IPermittedTransform takes priority, and its value is returned unchanged, skipping
            // the KeepRatioFlag clearing below.
            var permitTransform = element as IPermittedTransform;
            if (permitTransform != null)
                return permitTransform.PermittedTransform;

            // Passing true also finds an attribute declared on a base class; because AllowMultiple
            // is false, at most one comes back.
            var teCodeAttribute =
                (TransformAttribute)element.GetType()
                    .GetCustomAttributes(typeof(TransformAttribute), true)
                    .FirstOrDefault();

            var permitted = teCodeAttribute == null ? PermittedTransforms.FreeTransform : teCodeAttribute.Permitted;
            if (permitted.ContainsValue(PermittedTransforms.FixedRatioFlag))
                permitted &= ~PermittedTransforms.KeepRatioFlag;

            return permitted;
        }

        /// <summary>
        /// 获取元素集合的允许形变样式
        /// </summary>
        /// <param name="elements">元素集合</param>
        /// <returns>元素集合的允许形变样式</returns>
        [Pure]
        public static PermittedTransforms GetPermittedTransform([NotNull] this System.Collections.Generic.IEnumerable<IElement> elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            // Each element is evaluated once, and the checks below reuse the results.
            var permittedList = elements.Select(x => x.GetPermittedTransform()).ToArray();
            // ANDing from FreeTransform keeps only the bits that every element has; an empty
            // collection gives FreeTransform.
            var result = permittedList.Aggregate(PermittedTransforms.FreeTransform, (current, permit) => current & permit);

            // The AND drops any restriction flag that not every element set, so these flags are
            // recomputed from any single element. One fixed-ratio element fixes the ratio for the
            // whole group, and one no-flipping element forbids flipping for all.
            var fixedRatio = permittedList.Any(permit => permit.ContainsValue(PermittedTransforms.FixedRatioFlag));
            var fixedRatioByDefault = permittedList.Any(permit => permit.ContainsValue(PermittedTransforms.FixedRatioByDefaultFlag));
            var allowFlip = !permittedList.Any(permit => permit.ContainsValue(PermittedTransforms.NoFlippingFlag));

            if (fixedRatio)
            {
                result |= PermittedTransforms.FixedRatioFlag;
                result &= ~PermittedTransforms.KeepRatioFlag;
            }
            else if (fixedRatioByDefault)
            {
                // Added from any element only when no element has FixedRatioFlag.
                result |= PermittedTransforms.FixedRatioByDefaultFlag;
            }

            if (!allowFlip)
                result |= PermittedTransforms.NoFlippingFlag;

            return result;
        }

        /// <summary>
        /// 测试某个值是否是某个元素的允许形变样式的子集
        /// </summary>
        /// <param name="local">元素的样式(输入一个option即可)</param>
        /// <param name="value">检测的样式</param>
        /// <example>
        /// e.ContainsValue(KeepRatioOption) 检查某个元素是否仅等比缩放
        /// </example>
        /// <returns>是否是某个样式的子集</returns>
        [Pure]
        public static bool ContainsValue(this PermittedTransforms local, PermittedTransforms value)
        {
            // True when every bit of value is also set in local: a multi-bit value needs all of
            // its bits, and a zero value always counts as contained.
            return (local & value) == value;
        }
    }
}
