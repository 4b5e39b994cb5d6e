/*
 * Extension methods that fetch the single extension of a given type from an extension collection.
 */
using System;
using System.Linq;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// Helper 类，提供扩展集合相关的扩展方法。
    /// </summary>
    public static class ExtensionCollectionHelper
    {
        public static TExtension GetSingleExtension<T, TExtension>([NotNull]this ExtensionCollection<T> extensions)
            where T : IExtensible<T>
            where TExtension : IExtension<T>
        {
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }

            // Returns the type's default when no extension matches. Throws
            // InvalidOperationException when more than one does.
            return extensions.OfType<TExtension>().SingleOrDefault();
        }
        /// <summary>
        /// Specialises the lookup for IElement owners, so callers name only the extension type.
        /// </summary>
        public static TExtension GetSingleExtension<TExtension>([NotNull]this ExtensionCollection<IElement> extensions)                       
            where TExtension : IExtension<IElement>
        {
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }

            return extensions.OfType<TExtension>().SingleOrDefault();
        }
    }
}
