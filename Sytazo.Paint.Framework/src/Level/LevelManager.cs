/*
 * Extension helpers around a container's level order. An attached property carries an insert
 * instruction that LevelStorage.AddElement reads and then clears. The query methods delegate to
 * the container's LevelStorage and return its bottom-to-top order, mostly as Element lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    ///     级别管理器
    /// </summary>
    public static class LevelManager
    {
        /// <summary>
        /// Registered with UIElement as owner, but the setter accepts any DependencyObject; the
        /// value must be in place before the element is added to the storage, because AddElement
        /// reads it only at that moment.
        /// </summary>
        internal static readonly DependencyProperty InitializedLevelPropertiesProperty =
            DependencyProperty.RegisterAttached(
                "InitializedLevelProperties", typeof(InitializedLevelProperties), typeof(UIElement)
            );

        /// <summary>
        ///     设置已初始化的一些属性
        /// </summary>
        /// <param name="element"></param>
        /// <param name="initializedLevelProperties"></param>
        public static void SetInitializedLevelProperties(this DependencyObject element,
            InitializedLevelProperties initializedLevelProperties)
        {
            element.SetValue(InitializedLevelPropertiesProperty, initializedLevelProperties);
        }

        /// <summary>
        ///     获取已初始化的一些属性
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static InitializedLevelProperties GetInitializedLevelProperties(this DependencyObject element)
        {
            return (InitializedLevelProperties)element.GetValue(InitializedLevelPropertiesProperty);
        }

        /// <summary>
        ///     清除已初始化的一些属性
        /// </summary>
        /// <param name="element"></param>
        public static void ClearInitializedLevelProperties(DependencyObject element)
        {
            element.ClearValue(InitializedLevelPropertiesProperty);
        }

        /// <summary>
        ///     获取所有元素，按深度排序
        /// </summary>
        /// <returns></returns>
        public static List<Element> GetLevelSortedElements(this ILevelContainer elementLevelContainer,
            IEnumerable<Element> elements)
        {
            // Cast<Element> throws InvalidCastException as soon as a sorted entry is not an
            // Element.
            return elementLevelContainer.LevelStorage.GetLevelSortedElements(elements).Cast<Element>().ToList();
        }

        public static List<Element> GetLevelSortedElements(this ILevelContainer elementLevelContainer)
        {
            return elementLevelContainer.LevelStorage.GetLevelSortedElements().Cast<Element>().ToList();
        }

        public static List<ILevelElement> GetLevelSortedElementList(this ILevelContainer elementLevelContainer)
        {
            // Same bottom-to-top order without the cast, so entries that are not Element are kept.
            return elementLevelContainer.LevelStorage.GetLevelSortedElements().ToList();
        }

        /// <summary>
        ///     获取顶层元素
        /// </summary>
        /// <param name="levelContainer"></param>
        /// <returns></returns>
        public static Element GetTopElement(this ILevelContainer levelContainer)
        {
            // The sorted order runs from bottom to top, so Last is the topmost element; Last
            // throws on an empty container.
            return levelContainer.GetLevelSortedElements().Last();
        }

        /// <summary>
        ///     获取顶层元素
        /// </summary>
        /// <param name="levelContainer"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static Element GetTopElement(this ILevelContainer levelContainer, IEnumerable<Element> elements)
        {
            // Ranks only the given elements and returns the highest of them, not the top of the
            // whole container.
            return (Element)levelContainer.LevelStorage.GetLevelSortedElements(elements).Last();
        }
    }
}
