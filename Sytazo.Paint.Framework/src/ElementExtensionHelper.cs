using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework {

    /// <summary>
    /// <![CDATA[
    /// Sytazo.Paint.Framework.Element 扩展成员的基础定义。
    /// ]]>
    /// </summary>
    public static class ElementExtensionHelper {

        /// <summary>
        /// 获取具有指定类型的扩展。
        /// </summary>
        /// <typeparam name="T">
        /// 扩展的类型。
        /// </typeparam>
        /// <param name="element">
        /// 需要获取扩展的元素。
        /// </param>
        /// <returns>
        /// 对应类型的多态。
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining), CanBeNull]
        public static T GetExtension<T>(this Element element) where T : IExtension<Element> {
            // Can return null or default when the element has no extension of type T.
            return element.Extensions.GetExtension<T>();
        }
    }
}
