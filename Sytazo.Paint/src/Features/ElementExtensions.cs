/*
 * Wrappers over the element's GetCounterpart and GetCounterpartWithoutOffset methods. When asked,
 * they make each cloneable extension of the returned copy take its final animation state, so the
 * copy matches the element's end state rather than a frame in the middle of an animation.
 */
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 与 <see cref="Element"/> 相关的扩展方法
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// 获取此实例的副本。
        /// </summary>
        /// <typeparam name="T"><see cref="Element"/> 的具体类型</typeparam>
        /// <param name="element"></param>
        /// <param name="useFinalState">如果为 <see langword="true"/>，返回在动画最终状态下进行克隆的副本</param>
        [Pure]
        [CanBeNull]
        public static T GetCounterpart<T>(this T element, bool useFinalState) where T : Element
        {
            var counterpart = element.GetCounterpart<T>();
            // With no copy to work on, null is returned and no extension is touched.
            if (counterpart == null)
                return default(T);

            if (useFinalState)
            {
                // Only extensions that implement IExtensionCloneable are changed, and only on the
                // copy. This code does not touch the source element.
                counterpart.Extensions.OfType<IExtensionCloneable>().ForEach(extension => extension.CloneFinalState());
            }

            return counterpart;
        }

        /// <summary>
        /// 获取此实例的副本，但不克隆偏移量扩展。
        /// </summary>
        /// <typeparam name="T"><see cref="Element"/> 的具体类型</typeparam>
        /// <param name="element"></param>
        /// <param name="useFinalState">如果为 <see langword="true"/>，返回在动画最终状态下进行克隆的副本</param>
        [Pure]
        [CanBeNull]
        public static T GetCounterpartWithoutOffset<T>(this T element, bool useFinalState) where T : Element
        {
            var counterpart = element.GetCounterpartWithoutOffset<T>();
            // Same null handling as GetCounterpart.
            if (counterpart == null)
                return default(T);

            if (useFinalState)
            {
                counterpart.Extensions.OfType<IExtensionCloneable>()
                    .ForEach(extension => extension.CloneFinalState());
            }

            return counterpart;
        }
    }
}
