using Sytazo.Diagnostics.Annotations;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows
{
    /// <summary>
    /// XAML DOM 拓展方法。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public static class XamlDomExtensions
    {
        #region 公共方法

        /// <summary>
        /// 查找符合某种条件的可视化祖先元素。
        /// </summary>
        /// <param name="element">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <param name="predicate">获取或设置用于条件匹配的方法。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/>。</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicate"/> 为 <see langword="null"/>。</exception>
        public static DependencyObject VisualAncestor([NotNull] this DependencyObject element, [NotNull] Predicate<DependencyObject> predicate) => _FindAncestor(element, VisualTreeHelper.GetParent, predicate);

        /// <summary>
        /// 查找符合某种条件的可视化祖先元素。
        /// </summary>
        /// <typeparam name="T">祖先的类型。</typeparam>
        /// <param name="element">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <param name="predicate">获取或设置用于条件匹配的方法。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/>。</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicate"/> 为 <see langword="null"/>。</exception>
        public static T VisualAncestor<T>([NotNull] this DependencyObject element, [NotNull] Predicate<T> predicate) where T : DependencyObject
        {
            // Checked here because the wrapping lambda below is never null, so the null check in
            // the shared walker could not catch a null predicate.
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            // Only T instances reach the predicate, so the cast holds for any match; when nothing
            // matches, null casts to null.
            return (T)element.VisualAncestor(x => x is T t && predicate(t));
        }

        /// <summary>
        /// 查找符合某种条件的可视化祖先元素。
        /// </summary>
        /// <typeparam name="T">祖先的类型。</typeparam>
        /// <param name="element">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/>。</exception>
        public static T VisualAncestor<T>([NotNull] this DependencyObject element) where T : DependencyObject => (T)element.VisualAncestor(x => x is T);

        /// <summary>
        /// 获取视觉对象的根元素。
        /// </summary>
        /// <param name="visual">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="visual"/> 为 <see langword="null"/>。</exception>
        internal static Visual VisualRoot(this Visual visual)
        {
            // 检查参数是否有效。
            if (visual == null) throw new ArgumentNullException(nameof(visual));
            // Starting from the visual itself means the result is never null: a visual with no
            // parent is its own root.
            Visual root = visual;
            // Climbs to the top of the tree and keeps the last Visual seen; parents that are not
            // Visual are stepped through but never returned.
            for (DependencyObject parent = VisualTreeHelper.GetParent(visual); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                // 检查当前 DependencyObject 是否派生自 Visual。
                if (parent is Visual visualObject) root = visualObject;
            }
            return root;
        }

        #endregion

        #region 逻辑树

        /// <summary>
        /// 查找符合某种条件的逻辑祖先元素。
        /// </summary>
        /// <param name="element">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <param name="predicate">获取或设置用于条件匹配的方法。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/>。</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicate"/> 为 <see langword="null"/>。</exception>
        public static DependencyObject LogicalAncestor([NotNull] this DependencyObject element, [NotNull] Predicate<DependencyObject> predicate) => _FindAncestor(element, LogicalTreeHelper.GetParent, predicate);

        /// <summary>
        /// 查找符合某种条件的逻辑祖先元素。
        /// </summary>
        /// <typeparam name="T">祖先的类型。</typeparam>
        /// <param name="element">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <param name="predicate">获取或设置用于条件匹配的方法。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/>。</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicate"/> 为 <see langword="null"/>。</exception>
        public static T LogicalAncestor<T>([NotNull] this DependencyObject element, [NotNull] Predicate<T> predicate) where T : DependencyObject
        {
            // As in the visual overload, the lambda passed on is never null, so a null predicate
            // must be rejected here.
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            // The type test runs before the predicate, so the predicate only ever sees T and the
            // cast cannot fail on a match.
            return (T)element.LogicalAncestor(x => x is T t && predicate(t));
        }

        /// <summary>
        /// 查找符合某种条件的逻辑祖先元素。
        /// </summary>
        /// <typeparam name="T">祖先的类型。</typeparam>
        /// <param name="element">获取或设置要从中获取祖先的实例。不能为 <see langword="null"/>。</param>
        /// <returns>如果找到一个元素实例则为该元素实例，否则为 <see langword="null"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/>。</exception>
        public static T LogicalAncestor<T>([NotNull] this DependencyObject element) where T : DependencyObject
            => (T)element.LogicalAncestor(x => x is T);

        /// <summary>
        /// Shared walk for both trees. The start element is never tested itself; the search begins
        /// at its parent and climbs until the selector returns null, so the first match is the
        /// nearest ancestor.
        /// </summary>
        private static DependencyObject _FindAncestor([NotNull] DependencyObject element, [NotNull] Func<DependencyObject, DependencyObject> parentSelector, [NotNull] Predicate<DependencyObject> predicate)
        {
            // 检查参数是否有效。
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (parentSelector == null) throw new ArgumentNullException(nameof(parentSelector));
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));

            // 遍历树，查找符合条件的祖先元素。
            for (DependencyObject parent = parentSelector(element); parent != null; parent = parentSelector(parent))
                if (predicate(parent)) return parent;

            // Reached the top without a match, which also covers an element that has no parent in
            // this tree.
            return null;
        }

        #endregion
    }
}
