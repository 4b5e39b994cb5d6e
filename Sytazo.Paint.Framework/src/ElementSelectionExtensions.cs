/*
 * Tracks which elements of a Slide are selected and keeps their selection boxes in step with that
 * list. A selection box generator lives in an inheriting attached property. An element or slide
 * uses the value it reads, or else asks its visual ancestor Board, which creates one through
 * InterfaceCreator on first use and stores it. SelectElements and UnselectElements compare the
 * request with the slide's current selection to build a list to unselect and a list to select.
 * They then run UnselectAndRemoveCovers before SelectAndAddCovers, which edit the slide's selected
 * list, have the generator remove or add boxes and notify ISelectionSensitive elements; the slide
 * then raises SelectionChangedEvent. The remaining methods hide, show or refresh the slide's
 * SelectionBoxLayer.
 */
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Performance;
using Sytazo.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sytazo.Paint.Framework
{
    public static class ElementSelectionExtensions
    {
        #region members

        /// <summary>
        /// 标识元素是否可选择的附加属性。
        /// </summary>
        public static readonly DependencyProperty CanSelectProperty = DependencyProperty.RegisterAttached(
            "CanSelect", typeof(bool),
            typeof(ElementSelectionExtensions),
            new PropertyMetadata(true));

        /// <summary>
        /// 保存在 <see cref="DependencyObject" /> 中的实现了 <see cref="ISelectionBoxGenerator" /> 的依赖属性。
        /// </summary>
        private static readonly DependencyProperty SelectionBoxGeneratorProperty = DependencyProperty.RegisterAttached(
            "SelectionBoxGenerator", typeof(ISelectionBoxGenerator),
            typeof(ElementSelectionExtensions),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取当前元素是否可选择
        /// </summary>
        /// <param name="element">要作条件判断的元素</param>
        /// <returns>获取到元素是否可选择的布尔值</returns>
        public static bool GetCanSelect(Element element)
        {
            // The metadata default is true, so an element on which CanSelect was never set counts
            // as selectable; SelectAndAddCovers uses this as a filter and silently drops elements
            // that return false.
            return (bool)element.GetValue(CanSelectProperty);
        }


        #endregion

        #region public static void SetSelectionBoxGenerator( this Board board, ISelectionBoxGenerator generator )

        /// <summary>
        /// 为 <see cref="Board" /> 设置选择框生成器。
        /// </summary>
        /// <param name="board">要设置选择框生成器的 <see cref="Board" />。</param>
        /// <param name="generator">要设置的选择框生成器。</param>
        public static void SetSelectionBoxGenerator(this Board board, ISelectionBoxGenerator generator)
        {
            // A null generator fails the type test and is stored as is. A board-sensitive
            // generator goes to the other overload, which also hands it the board; eg is typed as
            // that interface, so the call binds there and does not recurse into this method.
            if (generator is IBoardSensitiveSelectionBoxGenerator eg)
            {
                board.SetSelectionBoxGenerator(eg);
                return;
            }

            // This sets a local value, so a null here also hides any value the board would
            // otherwise inherit, and the next GetSelectionBoxGenerator call tries to create a
            // generator again.
            board.SetValue(SelectionBoxGeneratorProperty, generator);
        }

        #endregion

        #region public static void SetSelectionBoxGenerator( this Board board, IBoardSensitiveSelectionBoxGenerator generator )

        /// <summary>
        /// Reached directly when the caller's generator is statically board-sensitive, or through
        /// the overload above; the generator is stored on the board before its Board property is
        /// assigned.
        /// </summary>
        public static void SetSelectionBoxGenerator(this Board board, IBoardSensitiveSelectionBoxGenerator generator)
        {
            board.SetValue(SelectionBoxGeneratorProperty, generator);

            // 此处两个 SetSelectionBoxGenerator 的存在的目的就是为了触发此 SetBoard 方法
            generator.Board = board;
        }

        #endregion

        #region public static ISelectionBoxGenerator GetSelectionBoxGenerator( this Board board )

        /// <summary>
        /// 从指定的 <see cref="Board" /> 获取选择框生成器。
        /// </summary>
        /// <param name="board">要获取选择框生成器的 <see cref="Board" />。</param>
        /// <returns>具有指定 <see cref="Board" /> 的选择框生成器。</returns>
        /// <remarks>
        /// 如果不存在选择框生成器，则会通过 Sytazo.Initializer.InterfaceCreator 创建一个。
        /// 如果 Sytazo.Initializer.InterfaceCreator 找不到对应的创建定义，则将会返回 null；
        /// 如果配置是 Debug，则还将抛出异常。
        /// </remarks>
        public static ISelectionBoxGenerator GetSelectionBoxGenerator(this Board board)
        {
            // Because the property inherits, the value read here may come from an ancestor of the
            // board rather than from a value set on the board itself.
            ISelectionBoxGenerator generator = (ISelectionBoxGenerator)board.GetValue(SelectionBoxGeneratorProperty);

            // Created lazily on first use. When DebuggingProperties.IsDebug is false, the creator
            // may return null; that null is stored, and the next call asks the creator again. When
            // it is true, the helper throws instead.
            if (generator == null)
            {
                generator = GetSelectionBoxGeneratorFromInterfaceCreator();
                board.SetSelectionBoxGenerator(generator); // 保存在 Board 中方便下次使用。
            }

            return generator;
        }

        #endregion

        #region public static ISelectionBoxGenerator GetSelectionBoxGenerator( this Slide slide )

        /// <summary>
        /// 从指定的 <see cref="Slide" /> 获取选择框生成器。
        /// </summary>
        /// <param name="slide">要获取选择框生成器的 <see cref="Slide" />。</param>
        /// <returns>
        /// 如果指定的 <see cref="Slide" /> 没有具有选择框生成器，则此方法会尝试查找 <see cref="Slide" /> 所属的
        /// <see cref="Board" />，如果找到这个 <see cref="Board" />，则会返回 <see cref="Board" /> 所拥有的具有指
        /// 定 <see cref="Slide" /> 的选择框生成器。
        /// 如果都失败的话，则会返回 <see langword="null" />。
        /// </returns>
        /// <remarks>
        /// 如果不存在选择框生成器，则会通过 InterfaceCreator 创建一个。
        /// 如果 InterfaceCreator 找不到对应的创建定义，则将会返回 <see langword="null" />；
        /// 如果配置是 Debug，则还将抛出异常。
        /// </remarks>
        public static ISelectionBoxGenerator GetSelectionBoxGenerator(this Slide slide)
        {
            // The slide's own or inherited value wins. Only when it is null is the visual ancestor
            // Board consulted, and a slide with no such Board yields null.
            ISelectionBoxGenerator generator = (ISelectionBoxGenerator)slide.GetValue(SelectionBoxGeneratorProperty);

            if (generator == null)
            {
                Board board = slide.VisualAncestor<Board>();
                if (board != null)
                {
                    // The board may create and store a generator here; nothing is stored on the
                    // slide itself.
                    return board.GetSelectionBoxGenerator();
                }
            }

            return generator;
        }

        #endregion

        #region public static ISelectionBoxGenerator GetSelectionBoxGenerator( this Element element )

        /// <summary>
        /// 从指定的 <see cref="Element" /> 获取选择框生成器。
        /// </summary>
        /// <param name="element">要获取选择框生成器的 <see cref="Element" />。</param>
        /// <returns>
        /// 如果指定的 <see cref="Element" /> 没有具有选择框生成器，则此方法会尝试查找 <see cref="Element" /> 所属的
        /// <see cref="Board" />，如果找到这个 <see cref="Board" />，则会返回 <see cref="Board" /> 所拥有的具有指
        /// 定 <see cref="Element" /> 的选择框生成器。
        /// 如果都失败的话，则会返回 <see langword="null" />。
        /// </returns>
        /// <remarks>
        /// 如果不存在选择框生成器，则会通过 Sytazo.Initializer.InterfaceCreator 创建一个。
        /// 如果 Sytazo.Initializer.InterfaceCreator 找不到对应的创建定义，则将会返回 <see langword="null" />；
        /// 如果配置是 Debug，则还将抛出异常。
        /// </remarks>
        public static ISelectionBoxGenerator GetSelectionBoxGenerator(this Element element)
        {
            // Same lookup as for a slide: the element's own or inherited value first, then the
            // Board found up the visual tree, else null.
            ISelectionBoxGenerator generator = (ISelectionBoxGenerator)element.GetValue(SelectionBoxGeneratorProperty);

            if (generator == null)
            {
                Board board = element.VisualAncestor<Board>();
                if (board != null)
                {
                    return board.GetSelectionBoxGenerator();
                }
            }

            return generator;
        }

        /// <summary>
        /// Returns null when InterfaceCreator has no definition and debugging is off. With
        /// DebuggingProperties.IsDebug set, that case throws InvalidOperationException, whose
        /// message points to initializing the Paint module.
        /// </summary>
        private static ISelectionBoxGenerator GetSelectionBoxGeneratorFromInterfaceCreator()
        {
            ISelectionBoxGenerator generator = InterfaceCreator.GetInterfaceInstance<ISelectionBoxGenerator>();
            if (generator == null && DebuggingProperties.IsDebug)
            {
                throw new InvalidOperationException("没有从 InterfaceCreator 里面找到 ISelectionBoxGenerator 的创建定义，请确定已初始化 Paint 模块，如调用 Sytazo.Paint.Features.Initializer 等进行初始化。仅调试下抛出，请找小明");
            }

            return generator;
        }

        #endregion

        #region public static ISelectionOperator GetSelectionOperator( this ISelectionBox box )
        /// <summary>
        /// 从指定的 <see cref="ISelectionBox" /> 获取其持有的 <see cref="ISelectionOperator" />
        /// </summary>
        /// <param name="box">要获取选择操作者的 <see cref="ISelectionBox" />。</param>
        /// <returns>此 <see cref="ISelectionBox" /> 持有的选择操作者</returns>
        /// <remarks>历史遗留方法，选择框已经不需要Operator，请选择使用选择框的基类SelectionBoxBase和SingleSelectionBoxBase代替。</remarks>
        [Obsolete("选择框已经不需要Operator，请选择使用选择框的基类SelectionBoxBase和SingleSelectionBoxBase代替。此方法将返回参数 box 自身")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ISelectionOperator GetSelectionOperator(this ISelectionBox box)
        {
            // Returns the box itself. A box that does not implement ISelectionOperator makes the
            // cast throw InvalidCastException, and a null box returns null.
            return (ISelectionOperator)box;
        }

        #endregion

        #region SelectElements

        #region SelectElement

        /// <summary>
        /// 选择选定的单个元素
        /// </summary>
        /// <param name="element">要选择的 <see cref="Element" /></param>
        public static void Select(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Each entry pairs a group with its child on the path from the element up to the
            // canvas. Pairs are pushed innermost first, so popping replays them from the outermost
            // group inward.
            Stack<KeyValuePair<IGroupElement, Element>> parentGroupElements = new Stack<KeyValuePair<IGroupElement, Element>>();

            FrameworkElement currentNode = element, parent;

            // Walks up the Parent chain. When the parent is missing or is an ElementCanvas, the
            // current node is the top-level one: it must be an Element, or the cast throws. Its
            // slide, if found, clears the selection and selects just that node. With no slide
            // nothing is selected at top level, but the loop still ends and the inner selections
            // below still run.
            while (true)
            {
                parent = currentNode.Parent as FrameworkElement;
                if (parent == null || parent is ElementCanvas)
                {
                    Element currentElement = (Element)currentNode;
                    Slide slide = Slide.GetSlide(currentElement);
                    if (slide != null)
                    {
                        slide.ClearAndSelect(currentElement);
                    }
                    break;
                }

                // An Element whose parent is not a group is taken to sit in an intermediate
                // container, so one level is skipped and the grandparent is tested as the group
                // instead.
                if (currentNode is Element && !(parent is IGroupElement))
                {
                    parent = parent.Parent as FrameworkElement;
                }

                Element currentElementCache = currentNode as Element;
                IGroupElement parentCache = parent as IGroupElement;

                // Only Element-in-group steps are recorded; other steps just move upward.
                if (currentElementCache != null && parentCache != null)
                {
                    parentGroupElements.Push(new KeyValuePair<IGroupElement, Element>(parentCache, currentElementCache));
                }

                currentNode = parent;
            }

            // Example: element E sits directly in group G, and G sits directly on an
            // ElementCanvas. The first pass pushes (G, E), the second finds the canvas and calls
            // ClearAndSelect(G), and the pop then calls G.InnerSelect(E).
            while (parentGroupElements.Any())
            {
                KeyValuePair<IGroupElement, Element> parentElement = parentGroupElements.Pop();
                parentElement.Key.InnerSelect(parentElement.Value);
            }
        }

        /// <summary>
        /// 追加选中 slide 中的所指定的控件
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="elementsToSelect">要选择的<see cref="BaseElement" />的集合</param>
        public static void AppendSelect(this Slide slide, params Element[] elementsToSelect)
        {
            // Adds only elements not yet selected and leaves the rest of the selection alone,
            // because the else branch in SelectElements makes the unselect list empty.
            slide.SelectElements(elementsToSelect, ElementSelectionStrategy.SelectIfUnselected, OtherElementHandlingStrategy.PreserveOthers);
        }

        /// <summary>
        /// 追加取消 slide 中的所有指定控件
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="elementsToUnselect">在 slide 中要取消的 <see cref="BaseElement" />的集合</param>
        public static void AppendUnselect(this Slide slide, params Element[] elementsToUnselect)
        {
            slide.UnselectElements(elementsToUnselect);
        }

        /// <summary>
        /// 取消 slide 中的所有控件,只选中指定的集合
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="elementsToSelect">要选中的集合</param>
        public static void ClearAndSelect(this Slide slide, params Element[] elementsToSelect)
        {
            // Targets that are already selected are kept as they are, so their boxes are
            // untouched; every other selected element is unselected.
            slide.SelectElements(elementsToSelect, ElementSelectionStrategy.SelectIfUnselected, OtherElementHandlingStrategy.UnselectOthers);
        }

        /// <summary>
        /// 不管是否选中， 都重新选择集合里的元素
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="elementsToSelect">要选择的集合</param>
        public static void Reselect(this Slide slide, params Element[] elementsToSelect)
        {
            // Every currently selected element is unselected and every target is selected again,
            // so targets that were already selected get fresh boxes. Their Selected and Unselected
            // callbacks are skipped because they appear in both lists.
            slide.SelectElements(elementsToSelect, ElementSelectionStrategy.AlwaysSelect, OtherElementHandlingStrategy.UnselectOthers);
        }

        /// <summary>
        /// 不管是否选中， 都重新选择集合里的元素
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="elementsToSelect">要选择的集合</param>
        public static void Reselect(this Slide slide, IList<Element> elementsToSelect)
        {
            slide.SelectElements(elementsToSelect, ElementSelectionStrategy.AlwaysSelect, OtherElementHandlingStrategy.UnselectOthers);
        }

        /// <summary>
        /// With the default arguments this acts like ClearAndSelect for one element. The null check
        /// is made here because SelectElements only rejects a null sequence, and OfType would
        /// quietly drop a null item.
        /// </summary>
        public static ElementSelectionResult SelectElement(this Slide slide, Element element, ElementSelectionStrategy selectionStrategy = ElementSelectionStrategy.SelectIfUnselected, OtherElementHandlingStrategy othersStrategy = OtherElementHandlingStrategy.UnselectOthers)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            return slide.SelectElements(new[] { element }, selectionStrategy, othersStrategy);
        }

        /// <summary>
        /// Null is rejected here for the same reason; the element must still be selected, visible
        /// and hit-testable to be removed.
        /// </summary>
        public static ElementSelectionResult UnselectElement(this Slide slide, Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            return slide.UnselectElements(new[] { element });
        }
        #endregion

        #region SelectElements

        /// <summary>
        /// 增加性地选择<see paramref="slide" m >中指定的元素，这些元素将由图形系统根据<see paramref="selectionStrategy" />判断是否要添加到
        /// <see cref="Slide.GetSelectedElements" m /> 中。
        /// </summary>
        /// <param name="slide">要选择的 <see cref="Slide" />。此<see cref="Slide" />的所有有选择框装饰的元素将依据参数而发生变化</param>
        /// <param name="elements">可供选择的<see cref="Element" />的集合</param>
        /// <param name="selectionStrategy">选择元素的选择类型</param>
        /// <param name="othersStrategy">被选择元素无法操作时选择读条做出操作</param>
        /// <remarks>
        /// 可根据传入的不同的参数增加或是覆盖当前选中的 <see cref="Element" />。
        /// 当选择一组元素时，选择框的数量是增加的元素组合形成的矩形框。
        /// </remarks>
        public static ElementSelectionResult SelectElements(
            this Slide slide,
            IEnumerable<Element> elements,
            ElementSelectionStrategy selectionStrategy = ElementSelectionStrategy.SelectIfUnselected,
            OtherElementHandlingStrategy othersStrategy = OtherElementHandlingStrategy.UnselectOthers)
        {
            // Argument checks run before the slide's visibility test, so bad arguments throw even
            // on a hidden slide, while a hidden slide with valid arguments only yields a Failed
            // result.
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }
            // Enum.IsDefined rejects integers cast to the enum that match no named member.
            if (!Enum.IsDefined(typeof(ElementSelectionStrategy), selectionStrategy))
            {
                throw new ArgumentOutOfRangeException(
                    "selectionStrategy",
                    selectionStrategy,
                    "必须传入有效的选择类型。");
            }
            if (!Enum.IsDefined(typeof(OtherElementHandlingStrategy), othersStrategy))
            {
                throw new ArgumentOutOfRangeException(
                    "othersStrategy",
                    othersStrategy,
                    "必须传入有效的其他元素处理类型。");
            }
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            if (!slide.IsVisible)
            {
                return new ElementSelectionResult(ElementSelectionResult.ResultType.Failed, "Slide 不可见，因此无法选择。");
            }

            var selectedElements = slide.GetSelectedElements();
            // OfType drops null items, TopGroupElementsInternal is applied next, and only visible,
            // hit-testable results stay. ToArray fixes the list so that later edits to the
            // selection cannot change it.
            var targetElements = elements.OfType<Element>().TopGroupElementsInternal().Where(x => x.IsVisible && x.IsHitTestVisible).ToArray();
            IList<Element> toSelect;
            // AlwaysSelect keeps every target, duplicates included. Otherwise Except removes
            // targets that are already selected and also collapses duplicates.
            if (selectionStrategy == ElementSelectionStrategy.AlwaysSelect)
            {
                toSelect = targetElements;
            }
            else
            {
                toSelect = targetElements.Except(selectedElements).ToArray();
            }

            // Example with {A, B} selected and targets {B, C}. AlwaysSelect with UnselectOthers
            // unselects {A, B} and selects {B, C}. AlwaysSelect with PreserveOthers unselects {B}
            // and selects {B, C}. SelectIfUnselected with UnselectOthers unselects {A} and selects
            // {C}. Any other pair, such as SelectIfUnselected with PreserveOthers, unselects
            // nothing and selects {C}.
            IList<Element> toUnselect;
            if (selectionStrategy == ElementSelectionStrategy.AlwaysSelect && othersStrategy == OtherElementHandlingStrategy.UnselectOthers)
            {
                toUnselect = selectedElements.ToArray();
            }
            else if (selectionStrategy == ElementSelectionStrategy.AlwaysSelect && (othersStrategy == OtherElementHandlingStrategy.PreserveOthers))
            {
                toUnselect = targetElements.Intersect(selectedElements).ToArray();
            }
            else if (selectionStrategy == ElementSelectionStrategy.SelectIfUnselected && othersStrategy == OtherElementHandlingStrategy.UnselectOthers)
            {
                toUnselect = selectedElements.Except(targetElements).ToArray();
            }
            else
            {
                toUnselect = Array.Empty<Element>();
            }

            // Returning before the generator is fetched means a request that changes nothing needs
            // no generator and raises no event.
            if (toUnselect.Count == 0 && toSelect.Count == 0)
            {
                return new ElementSelectionResult(ElementSelectionResult.ResultType.NotChanged);
            }

            // A null generator means neither the slide nor an ancestor Board supplied one, or the
            // creator returned none.
            ISelectionBoxGenerator generator = slide.GetSelectionBoxGenerator();
            if (generator == null)
            {
                throw new InvalidOperationException("无法从 slide(" + slide.Id + ") 中继承到 Board 中的 SelectionBoxGenerator，以至于无法添加和移除选择框。请确保 slide 和 Board 具有逻辑树关系。");
            }

            // Hands the operation to the slide's performance collector, labelled Select when
            // anything is being selected and Unselect otherwise, at Background dispatcher
            // priority.
            UIPerformance.GetPerformanceCollector(slide).CollectUIDelay(
                    "Select",
                    toSelect.Any() ? "Select" : "Unselect",
                    new OperatingElementsPerformanceBag(slide, toSelect),
                    DispatcherPriority.Background);


            // Unselecting must run first. An element in both lists is removed from the selected
            // list and then added back, so it ends up selected; the other order would leave it
            // unselected. Each call also gets the other list so it can skip callbacks for such
            // elements.
            UnselectAndRemoveCovers(slide, toUnselect, generator, toSelect);
            SelectAndAddCovers(slide, toSelect, generator, toUnselect);

            // SequenceEqual compares items in order. With [A, B] selected, reselecting [A, B] with
            // AlwaysSelect and UnselectOthers gives equal lists, so the boxes are rebuilt but no
            // event is raised; reselecting [B, A] does raise it.
            if (!toSelect.SequenceEqual(toUnselect)) // 此处判定是为了给上层业务提供参考
            {
                slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.GetSelectedElements()));
            }

            // Success is reported even if SelectAndAddCovers dropped every target because
            // CanSelect was false or the element belongs to another slide.
            return new ElementSelectionResult(ElementSelectionResult.ResultType.Success);
        }

        /// <summary>
        /// 取消<see paramref="slide" />中指定的元素，这些元素将由图形系统判断是否要从 <see cref="Slide.GetSelectedElements" m /> 中移除。
        /// </summary>
        /// <param name="slide">要选择的 <see cref="Slide" />。此<see cref="Slide" />的所有有选择框装饰的元素将依据参数而发生变化</param>
        /// <param name="elements">container selection that to select and deselect</param>
        public static ElementSelectionResult UnselectElements(this Slide slide, IEnumerable<Element> elements)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            if (!slide.IsVisible)
            {
                return new ElementSelectionResult(ElementSelectionResult.ResultType.Failed, "Slide 不可见，因此无法选择。");
            }

            var selectedElements = slide.GetSelectedElements();
            // Only targets that are currently selected survive this filter, so the later steps
            // work only on elements known to be in the selection.
            IList<Element> toUnselect = elements.OfType<Element>().TopGroupElementsInternal().Where(x => x.IsVisible && x.IsHitTestVisible && selectedElements.Contains(x)).ToArray();

            if (toUnselect.Count == 0)
            {
                return new ElementSelectionResult(ElementSelectionResult.ResultType.NotChanged);
            }

            ISelectionBoxGenerator generator = slide.GetSelectionBoxGenerator();
            if (generator == null)
            {
                throw new InvalidOperationException("无法从 slide(" + slide.Id + ") 中继承到 Board 中的 SelectionBoxGenerator，以至于无法添加和移除选择框。请确保 slide 和 Board 具有逻辑树关系。");
            }

            // No select list is passed, so every removed ISelectionSensitive element gets
            // Unselected.
            UnselectAndRemoveCovers(slide, toUnselect, generator);

            // Unlike SelectElements, the event is raised whenever at least one element was
            // removed.
            slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.GetSelectedElements()));

            return new ElementSelectionResult(ElementSelectionResult.ResultType.Success);
        }

        #endregion

        #region SwitchElementSelection

        /// <summary>
        /// 根据选择状态切换选择或取消选择的元素
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="element">要选择的 <see cref="Element" /></param>
        public static void SwitchElementSelection(this Slide slide, Element element)
        {
            if (slide == null)
            {
                throw new ArgumentNullException("slide");
            }
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The visibility test uses the given element, not its top group, and an element that
            // fails it is ignored without an error or an event.
            if (!element.IsVisible || !element.IsHitTestVisible)
            {
                return;
            }

            // The toggle acts on the top group element, so passing a child inside a group switches
            // the selection of the whole group.
            var topGroupElement = element.TopGroupElement();

            ISelectionBoxGenerator generator = slide.GetSelectionBoxGenerator();
            if (generator == null)
            {
                throw new InvalidOperationException("无法从 slide(" + slide.Id + ") 中继承到 Board 中的 SelectionBoxGenerator，以至于无法添加和移除选择框。请确保 slide 和 Board 具有逻辑树关系。");
            }

            // This path skips the slide visibility test and the performance record that
            // SelectElements makes. The select branch still drops the element if CanSelect is
            // false or it belongs to another slide, yet the event below is raised either way.
            if (slide.GetSelectedElements().Contains(topGroupElement))
            {
                UnselectAndRemoveCovers(slide, new[] { topGroupElement }, generator);
            }
            else
            {
                SelectAndAddCovers(slide, new[] { topGroupElement }, generator);
            }

            slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.GetSelectedElements()));
        }

        /// <summary>
        /// <b>[以过时]</b>对于给定的元素列表，根据元素列表里是否存在未被选中的元素，切换此列表里的元素的选中状态。
        /// </summary>
        /// <param name="slide">传播 <see cref="Slide.SelectionChangedEvent" /> 并用于添加选择框到 <see cref="ElementAdornerLayer" /> 中的载体</param>
        /// <param name="elementToSwitch">要切换选择状态的 <see cref="Element" /> 集合，不用找父元素，内部会自动处理</param>
        [Obsolete("不再支持切换多个元素的选择状态，请修改为使用 SwitchTopElementSelection 方法。", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void AppendSwitchingSelection([NotNull] this Slide slide, [NotNull] Element[] elementToSwitch)
        {
            // Marked obsolete as an error, so source that calls it does not compile.
            if (slide == null)
            {
                throw new ArgumentNullException("slide");
            }
            if (elementToSwitch == null)
            {
                throw new ArgumentNullException("elementToSwitch");
            }

            elementToSwitch = elementToSwitch.TopGroupElements();

            // If any given top group element is unselected, all that pass FilterHitTest are
            // appended, and AppendSelect skips those already selected. Only when every one is
            // selected are they all unselected.
            if (elementToSwitch.Any(x => !slide.GetSelectedElements().Contains(x)))
            {
                slide.AppendSelect(FilterHitTest(elementToSwitch).ToArray());
            }
            else
            {
                slide.AppendUnselect(elementToSwitch.ToArray());
            }
        }

        #endregion

        #endregion


        private static void SelectAndAddCovers(Slide slide, IList<Element> elementsToSelect, ISelectionBoxGenerator generator, IList<Element> elementsToUnselect = null)
        {
            if (elementsToSelect.Any())
            {
                // Keeps only elements whose CanSelect is true and whose owning slide is this
                // slide; the filtered list is what gets added to the selection and given boxes.
                elementsToSelect = elementsToSelect.Where(GetCanSelect).Where(element => Slide.GetSlide(element) == slide).ToList();
                // AddRange does not check for duplicates. SelectElements avoids them through
                // Except or by unselecting first, and SwitchElementSelection only comes here for
                // an element that is not selected.
                slide.GetEditableSelectedElements().AddRange(elementsToSelect);
                generator.AddSelectionBoxes(slide, elementsToSelect);

                // An element that is also in the unselect list was removed and re-added in the
                // same operation, so it does not get Selected; the null-conditional test treats a
                // missing list as empty.
                foreach (var element in elementsToSelect.Where(x => elementsToUnselect?.Contains(x) != true).OfType<ISelectionSensitive>())
                {
                    element.Selected();
                }
            }
        }

        private static void UnselectAndRemoveCovers(Slide slide, IList<Element> elementsToUnselect, ISelectionBoxGenerator generator, IList<Element> elementsToSelect = null)
        {
            if (elementsToUnselect.Any())
            {
                // 变形过程中取消选择时，需要同步取消捕获。
                if (elementsToUnselect.Any(x => x.GetIsTransforming()))
                {
                    // Passing null releases mouse and stylus capture held by any element, not only
                    // by the element being transformed.
                    Mouse.Capture(null);
                    Stylus.Capture(null);
                }

                // Groups about to be selected again lose any inner selection boxes, so a
                // reselected group starts with none.
                if (elementsToSelect != null)
                {
                    foreach (var groupElement in elementsToSelect.OfType<IGroupElement>())
                    {
                        groupElement.RemoveInnerSelectionBoxes();
                    }
                }

                // RemoveAll drops every occurrence of each element to unselect.
                slide.GetEditableSelectedElements().RemoveAll(elementsToUnselect.Contains);
                generator.RemoveSelectionBoxes(slide, elementsToUnselect);

                // Elements that will be re-added in the same operation are not told Unselected.
                foreach (var element in elementsToUnselect.Where(x => elementsToSelect?.Contains(x) != true).OfType<ISelectionSensitive>())
                {
                    element.Unselected();
                }
            }
        }

        /// <summary>
        /// 将指定的 <see cref="Element" /> 的选择框添加到由指定的 <see cref="ISelectionBoxGenerator" /> 
        /// 生成的 <see cref="ISelectionBox" /> 中，这些 <see cref="ISelectionBox" /> 是绘制到指定的
        /// <see cref="Slide" /> 中的 <see cref="SelectionBoxLayer" /> 里。
        /// </summary>
        /// <param name="generator">生成用于选择框的 <see cref="ISelectionBox" /> 的选择框生成器。</param>
        /// <param name="slide">要在其 <see cref="SelectionBoxLayer" /> 绘制 <see cref="ISelectionBox" /> 的 <see cref="Slide" />。</param>
        /// <param name="elementsToSelect">要选择的 <see cref="Element" />。</param>
        /// <remarks>
        /// 此方法不会验证参数 <paramref name="elementsToSelect" /> 中的所有元素是否为被选中的元素。
        /// </remarks>
        /// <seealso cref="IBoardSensitiveSelectionBoxGenerator.GenerateSelectionBox" />
        public static void AddSelectionBoxes(this ISelectionBoxGenerator generator, Slide slide, IList<Element> elementsToSelect)
        {
            generator.GenerateSelectionBox(slide, elementsToSelect);
        }

        /// <summary>
        /// 将指定的 <see cref="Element" /> 的选择框从由指定的 <see cref="ISelectionBoxGenerator" /> 生成的
        /// <see cref="ISelectionBox" /> 中移除，这些 <see cref="ISelectionBox" /> 绘制到指定的
        /// <see cref="Slide" /> 中的 <see cref="SelectionBoxLayer" /> （如果由核心引用则为 <see cref="ElementAdornerLayer" />）里。
        /// </summary>
        /// <param name="generator">用于生成 <see cref="ISelectionBox" /> 的选择框生成器。</param>
        /// <param name="slide">要移除其 <see cref="SelectionBoxLayer" /> 包含的 <see cref="ISelectionBox" /> 的 <see cref="Slide" />。</param>
        /// <param name="elementsToUnselect">要取消选择的 <see cref="Element" />。</param>
        /// <remarks>
        /// 此方法不会验证参数 <paramref name="elementsToUnselect" /> 中的所有元素是否不是被选中的元素。
        /// </remarks>
        /// <seealso cref="IBoardSensitiveSelectionBoxGenerator.DegenerateSelectionBox" />
        public static void RemoveSelectionBoxes(this ISelectionBoxGenerator generator, Slide slide, IList<Element> elementsToUnselect)
        {
            generator.DegenerateSelectionBox(slide, elementsToUnselect);
        }

        #region RefreshSelectionBoxes

        /// <summary>
        /// 刷新所属 slide 的选中的元素拥有的所有操作装饰框
        /// </summary>
        /// <param name="slide">绘制装饰框与元素拥有装饰所属的 slide</param>
        /// <remarks>
        /// 将已显示的操作装饰框的透明度恢复到可见状态，然后调用<see cref="ISelectionOperator.OnSelectionUpdated"/> 让装饰框操作者重新做出响应。
        /// </remarks>
        public static void RefreshSelectionBoxes(this Slide slide)
        {
            // When the layer exists and is attached, this undoes both hiding modes of
            // HideSelectionBoxes. The operators are updated even when the layer is missing.
            SelectionBoxLayer layer = slide.GetSelectionBoxLayer();

            if (layer != null && layer.IsAttached)
            {
                layer.SetOutAdornerVisibility(Visibility.Visible);
                layer.SetOutAdornerOpacity(1.0);
            }

            slide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
        }

        #endregion

        #region HideSelectionBoxes

        /// <summary>
        /// 隐藏 slide 中绘制的装饰框
        /// </summary>
        /// <param name="slide">绘制装饰框于该元素中的 slide</param>
        /// <remarks>隐藏 slide 的 <see cref="SelectionBoxLayer" /> 上的所有选择框。</remarks>
        /// <seealso cref="UIElement.Visibility" />
        /// <seealso cref="SelectionBoxLayer.SetOutAdornerOpacity" />
        /// <seealso cref="SelectionBoxLayer.SetOutAdornerVisibility" />
        public static void HideSelectionBoxes(this Slide slide)
        {
            // The default hides by Visibility rather than by opacity.
            slide.HideSelectionBoxes(true);
        }

        /// <summary>
        /// 隐藏 slide 中绘制的装饰框
        /// </summary>
        /// <param name="slide">绘制装饰框于该元素中的 slide</param>
        /// <param name="visibilityOrOpacity">
        /// 如果为 <see langword="true" />，则设置 <see cref="SelectionBoxLayer" /> 的
        /// <see cref="UIElement.Visibility" /> 为 <see cref="Visibility.Hidden" />；否则设置 <see cref="SelectionBoxLayer" />
        /// 的 <see cref="UIElement.Opacity" /> 为 0。
        /// </param>
        /// <seealso cref="UIElement.Visibility" />
        /// <seealso cref="SelectionBoxLayer.SetOutAdornerOpacity" />
        /// <seealso cref="SelectionBoxLayer.SetOutAdornerVisibility" />
        public static void HideSelectionBoxes(this Slide slide, bool visibilityOrOpacity)
        {
            SelectionBoxLayer layer = slide.GetSelectionBoxLayer();

            // A missing or detached layer makes this a no-op. Only one of the two properties is
            // changed, which is why RefreshSelectionBoxes resets both.
            if (layer != null && layer.IsAttached)
            {
                if (visibilityOrOpacity)
                {
                    layer.SetOutAdornerVisibility(Visibility.Hidden);
                }
                else
                {
                    layer.SetOutAdornerOpacity(0.0);
                }
            }
        }
        #endregion

        /// <summary>
        /// The compiler keeps calls to this method only where the DEBUG symbol is defined;
        /// elsewhere the calls vanish, along with the evaluation of their arguments.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void VerifyElementsCanSelect(IList<Element> elements)
        {
            if (elements.Any())
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(Slide.GetSlide(elements.First()));
            }
        }

        /// <summary>
        /// Tests the element's own Visibility rather than IsVisible, so an element inside a hidden
        /// ancestor still passes here.
        /// </summary>
        private static IEnumerable<Element> FilterHitTest(IEnumerable<Element> elements)
        {
            return elements.Where(x => x.IsHitTestVisible && x.Visibility == Visibility.Visible);
        }
    }
}
