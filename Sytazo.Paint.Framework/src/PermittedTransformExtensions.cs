/*
 * Works out which transforms an element or a group of selected elements may undergo, and lets an
 * element announce that its answer has changed. A single element's value comes from its
 * IPermittedTransform implementation, otherwise from a TransformAttribute found by reflection,
 * otherwise FreeRenderTransform, and FixedRatioFlag is then removed. The collection overload maps
 * each element through that and hands the array to the array overload. The array overload
 * intersects the ordinary transform bits and then reapplies the fixed-ratio and flipping flags by
 * their own any/all rules. Invalidation raises a bubbling routed event on the element's slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    public static class PermittedTransformExtensions
    {
        /// <summary>
        /// Bubbling event with a plain RoutedEventHandler signature; InvalidatePermittedTransform
        /// raises it on the slide, not on the element itself.
        /// </summary>
        public static readonly RoutedEvent PermittedTransformInvalidatedEvent = EventManager.RegisterRoutedEvent(
            "PermittedTransformInvalidatedEvent", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
            typeof (PermittedTransformExtensions));

        public static PermittedTransforms GetPermittedTransform([NotNull] this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            // 获取元素类型已经被强制定义的变换类型
            PermittedTransforms GetElementPermittedTransform()
            {
                // The interface is checked first, so an element that implements it never pays for
                // the attribute lookup.
                if (element is IPermittedTransform permissionable)
                {
                    return permissionable.PermittedTransform;
                }

                // inherit: true lets a TransformAttribute on a base class apply to derived element
                // types; only the first attribute returned is used.
                var attr = (TransformAttribute)element.GetType().GetCustomAttributes(typeof(TransformAttribute), inherit: true).FirstOrDefault();
                if (attr != null)
                {
                    return attr.Permitted;
                }

                return PermittedTransforms.FreeRenderTransform;
            }

            PermittedTransforms permited = GetElementPermittedTransform();

            // FixedRatioFlag is never reported for a single element; callers receive the value
            // without it.
            if (permited.HasFlag(PermittedTransforms.FixedRatioFlag))
            {
                permited &= ~PermittedTransforms.FixedRatioFlag;
            }

            return permited;
        }

        public static PermittedTransforms GetPermittedTransform([NotNull] this IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            // ToArray is needed because the combining overload scans the values several times
            // (Aggregate, Any, All).
            return elements.Select(x => x.GetPermittedTransform()).ToArray().GetPermittedTransform();
        }

        public static PermittedTransforms GetPermittedTransform([NotNull] this PermittedTransforms[] permits)
        {
            if (permits == null)
            {
                throw new ArgumentNullException(nameof(permits));
            }
            // 经过之间的融合（合并与去重）的 PermittedTransforms 值
            // 运算符 1：& 重复元素
            PermittedTransforms permittedTransforms =
                permits.Aggregate(PermittedTransforms.FreeRenderTransform, (current, permit) => current & permit);

            // 运算符 2: | FlippingFlag, FixedRatioFlag
            // FlippingFlag, FixedRatioFlag, FixedRatioByDefaultFlag 为附加属性，不参与集合运算, 此标记会被吸收
            bool anyFixedRatio = permits.Any(permit => permit.HasFlag(PermittedTransforms.FixedRatioFlag));

            bool anyFixedRatioByDefault =
                permits.Any(permit => permit.HasFlag(PermittedTransforms.FixedRatioByDefaultFlag));

            // All is true for an empty array, so an empty input comes back as FreeRenderTransform
            // plus FlippingFlag.
            bool allFlipping = permits.All(permit => permit.HasFlag(PermittedTransforms.FlippingFlag));

            if (anyFixedRatio)
            {
                permittedTransforms |= PermittedTransforms.FixedRatioFlag;
                permittedTransforms &= (~PermittedTransforms.FixedRatioFlag);
            }

            else if (anyFixedRatioByDefault)
            {
                // FixedRatioByDefaultFlag is added when any entry has it, but only if no entry
                // carries FixedRatioFlag.
                permittedTransforms |= PermittedTransforms.FixedRatioByDefaultFlag;
            }

            if (allFlipping)
            {
                permittedTransforms |= PermittedTransforms.FlippingFlag;
            }

            return permittedTransforms;
        }

        /// <summary>
        /// Only elements that implement IPermittedTransform can call this; if the element is not on
        /// a slide, nothing is raised.
        /// </summary>
        public static void InvalidatePermittedTransform<T>(this T element)
            where T : Element, IPermittedTransform
        {
            var slide = Slide.GetSlide(element);

            slide?.RaiseEvent(new RoutedEventArgs
            {
                RoutedEvent = PermittedTransformInvalidatedEvent
            });
        }
    }
}
