/*
 * Groups and ungroups elements, finds the outermost group around an element, and lists the members
 * of nested groups. The Group overloads build an IGroupElement, from InterfaceCreator or from
 * Activator, with the element sequence as the only constructor argument, and then call Group on
 * it. The Slide and IGroupElement overloads wrap what Group(true) or Ungroup(true, …) returns in
 * an ElementGroupOperation for the caller to keep. Tree walks stop at a Slide, ElementCanvas or
 * Board boundary. The enumeration helpers are lazy iterators that recurse into
 * IGroupElement.Elements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 与组合相关的一些扩展方法
    /// </summary>
    public static class ElementGroupExtensions
    {
        /// <summary>
        /// 将一些元素组合起来
        /// </summary>
        /// <param name="elements">要组合的元素</param>
        /// <returns>"组合" 元素</returns>
        /// <exception cref="T:System.InvalidOperationException"></exception>
        [System.Obsolete("请使用 ElementOperation Group([NotNull] this Slide slide, IEnumerable<Element> elements,bool isAutoSelect=true) 代替，" +
                         "因为这个方法需要自己处理撤销重做，组合的撤销需要处理时机问题，我不觉得你能用对")]
        public static IGroupElement Group([NotNull] this IEnumerable<Element> elements)
        {
            // The sequence is passed as the single constructor argument, so any registered factory
            // must accept it in that form.
            var result = InterfaceCreator.GetInterfaceInstance<IGroupElement>(new object[] { elements });
            // A null instance means no factory is registered for IGroupElement, so nothing can be
            // grouped.
            if (result == null)
            {
                throw new InvalidOperationException("没有找到 IGroupElement 元素的构造方法，请在 InterfaceCreator 注册相应的方法\r\n" +
                                                    "可以引用 Sytazo.Paint.Features 之后使用 InterfaceCreator.RegisterInterfaceInstance(() => (IGroupElement) new GroupElement()); 告诉接口如何添加组合");
            }

            // Unlike the Slide overload, nothing is recorded for undo here, so the caller has to
            // handle it.
            result.Group();

            return result;
        }

        /// <summary>
        /// 将一些元素组合起来
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="elements">要组合的元素</param>
        /// <param name="isAutoSelect"><paramref name="slide"/>已被加载的情况下元素被组合后自动选择组合元素</param>
        /// <returns>"组合" 元素</returns>
        /// <exception cref="T:System.InvalidOperationException"></exception>
        public static ElementOperation Group([NotNull] this Slide slide, IEnumerable<Element> elements,bool isAutoSelect = true)
        {
            // This resolves the group the same way as the legacy overload, so the same factory
            // registration is required.
            var result = InterfaceCreator.GetInterfaceInstance<IGroupElement>(new object[] { elements });
            if (result == null)
            {
                throw new InvalidOperationException("没有找到 IGroupElement 元素的构造方法，请在 InterfaceCreator 注册相应的方法\r\n" +
                                                    "可以引用 Sytazo.Paint.Features 之后使用 InterfaceCreator.RegisterInterfaceInstance(() => (IGroupElement) new GroupElement()); 告诉接口如何添加组合");
            }

            // The info returned here is the only data given to the operation, so it has to
            // describe the whole grouping step.
            var info = result.Group(true);
            
            // 元素加载
            if (isAutoSelect && slide.IsLoaded)
            {
                // Selection needs a loaded slide, so an unloaded slide or isAutoSelect false skips
                // it. The cast assumes the registered group type derives from Element.
                slide.AppendSelect((Element) result);
            }

            return new ElementGroupOperation(info);
        }

        /// <summary>
        /// 将这个组合拆开
        /// </summary>
        /// <returns>拆分开来的元素</returns>
        /// <exception cref="T:System.ArgumentNullException"></exception>
        [Obsolete("请使用 ElementOperation Ungroup([NotNull] this IGroupElement groupElement, bool isAutoSelect) 代替，" +
                  "这个方法需要自己处理撤销重做")]
        public static IList<Element> Ungroup([NotNull] this IEnumerable<Element> elements)
        {
            // The output keeps input order: a non-group passes through as-is, and a group is
            // replaced in place by what its own Ungroup returns.
            var ungroupedElements = new List<Element>();

            elements.ForEach(
                g =>
                {
                    // A non-group element is copied unchanged and skips the ungroup call.
                    if (!(g is IGroupElement group))
                    {
                        ungroupedElements.Add(g);
                        return;
                    }

                    // Only one level is opened here, because the returned elements are not checked
                    // again for nested groups.
                    ungroupedElements.AddRange(group.Ungroup());
                });

            return ungroupedElements;
        }
        
        /// <summary>
        /// 拆分掉组合
        /// </summary>
        /// <param name="groupElement">需要拆分的组合</param>
        /// <param name="isAutoSelect"><paramref name="groupElement"/>已被加载的情况下元素被拆分掉后自动选择组拆分后的的元素</param>
        /// <returns>拆分结果</returns>
        public static ElementOperation Ungroup([NotNull] this IGroupElement groupElement,bool isAutoSelect)
        {
            // The boolean arguments are passed straight to the group, and the operation wraps the
            // result for undo and redo.
            return new ElementGroupOperation(groupElement.Ungroup(true, isAutoSelect));
        }

        /// <summary>
        /// 将一些元素组合起来
        /// </summary>
        /// <typeparam name="T">组合的构造方法</typeparam>
        /// <param name="elements">要组合的元素</param>
        /// <returns>"组合" 元素</returns>
        [System.Obsolete("请使用 ElementOperation Group([NotNull] this Slide slide, IEnumerable<Element> elements,bool isAutoSelect=true) 代替，" +
                         "因为这个方法需要自己处理撤销重做，组合的撤销需要处理时机问题，我不觉得你能用对")]
        public static IGroupElement Group<T>([NotNull] this IEnumerable<Element> elements)
            where T : IGroupElement, new()
        {
            // As in the other overload, the elements go in as the sole constructor argument.
            IGroupElement result = (T) Activator.CreateInstance(typeof(T), new object[] { elements });
            // The group is built the same way as the InterfaceCreator overload and gives no undo
            // information.
            result.Group();

            return result;
        }

        /// <summary>
        /// 看元素是否已经组合过
        /// </summary>
        /// <param name="element">要看的元素</param>
        /// <returns>是否已经组合过了</returns>
        /// <remarks>
        /// 某种情况下，可以认为如果返回为 false 时可以作为顶级元素进行选择和拆开组合
        /// </remarks>
        /// <exception cref="T:System.ArgumentNullException"></exception>
        public static bool IsGrouped([NotNull] this Element element)
        {
            // The check runs before the walk, so a null element throws here instead of failing
            // inside TopGroupElement.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // The Element overload of TopGroupElement is called, which walks logical Parent links.
            // Any FrameworkElement above the element and below the ElementCanvas makes the result
            // differ, so the method returns true.
            return element != element.TopGroupElement();
        }

        /// <summary>
        /// 是否含有选中的组合内元素
        /// </summary>
        /// <param name="elements">传入的元素</param>
        /// <returns>是否含有选中的组合内元素</returns>
        public static bool IsExistsGroupInnerSelected(this IEnumerable<Element> elements)
        {
            // This checks the sequence itself, and Any then stops at the first element that
            // reports an inner selection.
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            return elements.Any(e => e.IsExistsGroupInnerSelected());
        }

        /// <summary>
        /// 是否含有选中的组合内元素
        /// </summary>
        /// <param name="element">传入的元素</param>
        /// <returns>是否含有选中的组合内元素</returns>
        public static bool IsExistsGroupInnerSelected(this Element element)
        {
            // Two things count: a group that has at least one inner selection, or an element whose
            // own inner-selected attached flag is set.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Only GroupElementBase exposes InnerSelections here, so other IGroupElement
            // implementations fall through to the flag check.
            if (element is GroupElementBase g)
            {
                if (g.InnerSelections.Any())
                {
                    return true;
                }
            }

            // This covers the case where the element is itself a selected member inside some
            // group.
            if (element.IsGroupInnerSelected())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取<paramref name="d"/>的在组合环境下的最顶级 Element。
        /// </summary>
        /// <param name="d">元素扩展方法所属类型</param>
        /// <returns>get the top visual ancestor of type <see cref="Element"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="d"/> is <see langword="null"/>.</exception>
        public static Element TopGroupElement(this DependencyObject d)
        {
            // This walks the visual tree, not logical Parent links, and a Slide ends the search.
            return d.TopVisualAncestor<Element, Slide>();
        }

        /// <summary>
        /// 获取<paramref name="element"/>的在组合环境下的最顶级 Element。
        /// </summary>
        /// <param name="element">元素扩展方法所属类型</param>
        /// <returns>get the top visual ancestor of type <see cref="Element"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static Element TopGroupElement([NotNull]this Element element)
        {
            // Unlike the DependencyObject overload, this one climbs logical Parent links, not
            // visual parents.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            //向上查找是否有直接单元素 或 组合元素，如没有则直接返回单元素元素本身
            FrameworkElement result = element;
            // Each pass moves result up one logical parent, until the parent is the canvas or is
            // not a FrameworkElement.
            while (true)
            {
                // 如果翻到顶层的视觉树 那么返回
                var node = result.Parent as FrameworkElement;
                // Reaching the ElementCanvas means result is already the outermost item on the
                // canvas.
                if (node is ElementCanvas)
                {
                    break;
                }

                //  没有单元素 当前单元素即最顶层元素
                if (!(node is FrameworkElement cur))
                {
                    // A null parent, or a logical parent that is not a FrameworkElement, ends the
                    // climb at the current node.
                    break;
                }

                // Any FrameworkElement parent is accepted here, not only groups, so the final cast
                // expects that ancestor chain to be made of Elements.
                result = cur;
            }

            return (Element) result;
        }

        /// <summary>
        /// 返回元素的所有顶部组合元素
        /// </summary>
        /// <param name="elements">元素序列</param>
        /// <returns>元素的所有顶部组合元素</returns>
        public static Element[] TopGroupElements([NotNull] this IEnumerable<Element> elements)
        {
            // ToArray runs the lazy query at once, so the result does not change if the tree
            // changes later.
            return elements.TopGroupElementsInternal().ToArray();
        }

        /// <summary>
        /// Each element maps to its outermost visual Element below the Slide. Distinct then keeps
        /// the first occurrence, so three members of one group give that group once.
        /// </summary>
        public static IEnumerable<Element> TopGroupElementsInternal([NotNull] this IEnumerable<Element> elements)
        {
            // This method is not an iterator, so the null check throws at the call and not on
            // first enumeration.
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            return elements.Select(x => x.TopVisualAncestor<Element, Slide>()).Distinct();
        }
        
        /// <summary>
        /// 获取元素上的该组合直接子元素。这个方法要执行 O(树深度) 的下降，请不要执行过多次数
        /// </summary>
        /// <param name="inner"></param>
        /// <returns></returns>
        public static Element FindGroupControlledChildOrRootElement(this Element inner)
        {
            // A non-group top element, including the element itself when it is not nested, is
            // returned unchanged.
            if (!(inner.TopGroupElement() is GroupElementBase g))
            {
                return inner;
            }
            // If no ancestor chain reaches a direct child of the group, the inner element is
            // returned as a fallback.
            return FindDirectChild(g, inner) ?? inner;
        }
        
        /// <summary>
        /// This climbs Element ancestors until one is in group.Elements. Example: with group G
        /// holding sub-group S, which holds A, A is not in G, its owner S is, so S is returned.
        /// </summary>
        internal static Element FindDirectChild(GroupElementBase group, Element inner)
        {
            var element = inner;
            var contained = group.Elements.Contains(element);
            while (!contained)
            {
                var found = FindOwnerElement(element, false);
                // Reaching the group itself, or a Slide or Board, before a direct member means
                // inner does not belong to this group.
                if (found == null || found == group)
                {
                    return null;
                }

                contained = group.Elements.Contains(found);
                element = found;
            }

            return element;
        }
        
        /// <summary>
        /// This finds the nearest visual Element ancestor, or the source itself when includeSelf is
        /// true, and stops with null at a Slide, a Board or the tree root.
        /// </summary>
        private static Element FindOwnerElement(object source, bool includeSelf)
        {
            // A source that is not a DependencyObject has no visual tree, so the result is null.
            if (source is DependencyObject current)
            {
                while (true)
                {
                    if (current == null || current is Slide || current is Board)
                    {
                        return null;
                    }

                    if (current is Element e)
                    {
                        // With includeSelf false, the starting element is skipped so that its
                        // owner is found rather than itself.
                        if (current == source)
                        {
                            if (includeSelf)
                            {
                                return e;
                            }
                            else
                            {
                                current = VisualTreeHelper.GetParent(current);
                                continue;
                            }
                        }
                        else
                        {
                            return e;
                        }
                    }

                    current = VisualTreeHelper.GetParent(current);
                }
            }

            return null;
        }
        
        /// <summary>
        /// 枚举包含组合的所有元素
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static IEnumerable<Element> EnumerateWithGroup([NotNull] this IEnumerable<Element> elements)
        {
            // Order is pre-order: each group is yielded before its members, and nested groups
            // repeat the pattern at every depth.
            foreach (var element in elements)
            {
                yield return element;

                if (element is IGroupElement group)
                {
                    foreach (var renderElementInnerItem in group.Elements.EnumerateWithGroup())
                    {
                        yield return renderElementInnerItem;
                    }
                }
            }
        }

        /// <summary>
        /// This wraps the element in a one-item array, so a group yields itself followed by all its
        /// nested members.
        /// </summary>
        public static IEnumerable<Element> EnumerateWithGroup([NotNull] this Element element)
        {
            return new[] { element }.EnumerateWithGroup();
        }

        /// <summary>
        /// 枚举所有元素的组合内元素，<paramref name="elements"/>中不是组合的元素将返回其本身。
        /// </summary>
        /// <param name="elements">目标元素</param>
        /// <returns></returns>
        public static IEnumerable<Element> EnumerateInner([NotNull] this IEnumerable<Element> elements)
        {
            // Only leaves come out: groups are replaced by their flattened members, and an empty
            // group yields nothing.
            foreach (var element in elements)
            {
                if (element is IGroupElement group)
                {
                    foreach (var inner in group.Elements.EnumerateInner())
                    {
                        yield return inner;
                    }
                }
                else
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// 枚举元素的组合内元素，<paramref name="element"/>如果不是组合，将会返回其本身。
        /// </summary>
        /// <param name="element">目标元素</param>
        /// <returns></returns>
        public static IEnumerable<Element> EnumerateInner([NotNull] this Element element)
        {
            // A non-group element yields exactly itself. A group yields its leaf members but never
            // the group itself.
            return new[] { element }.EnumerateInner();
        }

        /// <summary>
        /// 枚举元素的组合内选中元素
        /// </summary>
        /// <param name="element">目标元素</param>
        /// <param name="enumerateIfNoneSelected">是否在在没有选中任何元素时，返回本身的子项</param>
        /// <returns>组合的内部选择元素序列或者组合子元素序列</returns>
        public static IEnumerable<Element> EnumerateInnerSelection([NotNull] this Element element, bool enumerateIfNoneSelected = true)
        {
            // Being an iterator, nothing here runs, including the group check, until the result is
            // enumerated.
            if (element is IGroupElement group)
            {
                // Inner selections are yielded as stored and are not flattened, even if a selected
                // item is itself a group.
                if (group.InnerSelections != null && group.InnerSelections.Any())
                {
                    foreach (var innerSelection in group.InnerSelections)
                    {
                        yield return innerSelection;
                    }
                }
                else
                {
                    // With nothing selected, the caller chooses between all leaf members and the
                    // group element alone.
                    if (enumerateIfNoneSelected)
                    {
                        foreach (var innerSelection in group.Elements.EnumerateInner())
                        {
                            yield return innerSelection;
                        }
                    }
                    else
                    {
                        yield return element;
                    }
                }
            }
            else
            {
                yield return element;
            }
        }

        /// <summary>
        /// Gets the top visual ancestor of type <typeparamref name="TTarget"/> in the visual tree
        /// (including the visual item itself).
        /// </summary>
        /// <typeparam name="TTarget">The type of visual to look for.</typeparam>
        /// <typeparam name="TTop">The type of visual to represent slide.</typeparam>
        /// <param name="visual">The visual item.</param>
        /// <returns>get the top visual ancestor of type <typeparamref name="TTarget"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="visual"/> is <see langword="null"/>.</exception>
        [CanBeNull]
        private static TTarget TopVisualAncestor<TTarget, TTop>([NotNull] this DependencyObject visual)
            where TTarget : Visual
            where TTop : Visual
        {
            // The null check runs when the method is called, because this method is not an
            // iterator.
            if (visual == null)
            {
                throw new ArgumentNullException(nameof(visual));
            }

            // This stays null if no TTarget lies between the visual and the first TTop.
            TTarget topVisualTree = null;

            // The walk includes the starting visual and overwrites the match on every hit, so the
            // outermost match wins. Example: Slide > Group > Inner, starting at Inner, records
            // Inner, then Group, then stops at Slide and returns Group.
            for (DependencyObject dependency = visual; dependency != null; dependency = VisualTreeHelper.GetParent(dependency))
            {
                // Stopping at TTop keeps containers above the slide from being returned.
                if (dependency is TTop)
                {
                    break;
                }

                if (dependency is TTarget tree)
                {
                    topVisualTree = tree;
                }
            }

            return topVisualTree;
        }
        
        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from builds that do
        /// not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void VerifyElementsCanGroup(IEnumerable<Element> elements)
        {
            if (elements.Any())
            {
                var firstParent = Slide.GetSlide(elements.First());
                // This asserts that all elements resolve to the same slide as the first one.
                Debug.Assert(elements.All(e => Slide.GetSlide(e) == firstParent));
            }
        }

        /// <summary>
        /// This and the next three members are thin wrappers over the GroupElementBase
        /// attached-property accessors for the group-inner flags.
        /// </summary>
        public static bool IsGroupInnerSelected(this Element element) => GroupElementBase.GetIsGroupInnerSelected(element);
        public static void SetIsGroupInnerSelected(this Element element, bool value) => GroupElementBase.SetIsGroupInnerSelected(element, value);
        
        public static bool IsGroupInnerElement(this Element element)=> GroupElementBase.GetIsGroupInnerElement(element);
        public static void SetIsGroupInnerElement(this Element element, bool value) => GroupElementBase.SetIsGroupInnerElement(element, value);
    }
}
