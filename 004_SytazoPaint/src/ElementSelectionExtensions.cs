/*
 * Manages which elements of a slide are selected and the selection boxes drawn for them. Each
 * public selection operation first narrows its input to visible, hit-testable, outermost-group
 * elements and diffs it against slide.SelectedElements(). It then resolves an
 * ISelectionBoxGenerator, which is created lazily, stored on the ancestor Board and inherited from
 * there, and it requires the slide to be loaded. Next it hands the diff to UnselectAndRemoveCovers
 * and/or SelectAndAddCovers, unselecting first when both run, so the list, the boxes and the
 * ISelectionSensitive callbacks stay in step, and it usually ends by raising
 * Slide.SelectionChangedEvent with the current list. Select instead climbs up from a nested
 * element, selects the outermost element on its slide, and then selects inward group by group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Windows;

namespace Sytazo.Paint {

    /// <summary>
    ///     Element 类的有关选择功能的附加属性和扩展方法。
    /// </summary>
    public static class ElementSelectionExtensions {

        /// <summary>
        ///     标识 ElementSelectionExtensions.CanSelect 附加属性。
        /// </summary>
        public static readonly DependencyProperty CanSelectProperty =
            DependencyProperty.RegisterAttached("CanSelect", typeof (bool), typeof (ElementSelectionExtensions), new PropertyMetadata(true));

        /// <summary>
        ///     获取指定元素的可进行选择的特性值。
        /// </summary>
        /// <param name="element">所要获取的元素。</param>
        /// <returns>可进行选择的特性值。</returns>
        public static bool GetCanSelect(Element element) {
            // The metadata default is true, so an element is selectable unless the attached value
            // was explicitly set to false; SelectAndAddCovers uses this to drop unselectable
            // elements.
            return (bool) element.GetValue(CanSelectProperty);
        }

        /// <summary>
        ///     标识 Board.SelectionBoxGenerator 附加属性。
        /// </summary>
        private static readonly DependencyProperty SelectionBoxGeneratorProperty =
            DependencyProperty.RegisterAttached("SelectionBoxGenerator", typeof (ISelectionBoxGenerator), typeof (ElementSelectionExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        ///     设置生成器 ISelectionBoxGenerator 的实例。 在需要时，该实例用来在元素选择时生成选择框。
        /// </summary>
        /// <param name="board">版面。</param>
        /// <param name="generator">设置的生成器实例。</param>
        public static void SetSelectionBoxGenerator(this Board board, ISelectionBoxGenerator generator) {
            // The property is registered with FrameworkPropertyMetadataOptions.Inherits, so a
            // generator set on the board is inherited by the slides and elements beneath it; that
            // is what lets the Slide and Element overloads read it from themselves.
            board.SetValue(SelectionBoxGeneratorProperty, generator);
        }

        /// <summary>
        ///     获取生成器 ISelectionBoxGenerator 的实例。 在需要时，该实例用来在元素选择时生成选择框。
        /// </summary>
        /// <param name="board">版面。</param>
        /// <returns>ISelectionBoxGenerator 的实例。</returns>
        public static ISelectionBoxGenerator GetSelectionBoxGenerator(this Board board) {
            // The first call on a board without a generator creates a default
            // SelectionBoxGenerator and stores it, so later calls and inheriting descendants share
            // that one instance; this overload never returns null.
            var generator = (ISelectionBoxGenerator) board.GetValue(SelectionBoxGeneratorProperty);
            if (generator == null) {
                generator = new SelectionBoxGenerator();
                board.SetSelectionBoxGenerator(generator);
            }
            return generator;
        }

        /// <summary>
        ///     获取生成器 ISelectionBoxGenerator 的实例。 在需要时，该实例用来在元素选择时生成选择框。
        /// </summary>
        /// <param name="slide">画页。</param>
        /// <returns>ISelectionBoxGenerator 的实例。</returns>
        public static ISelectionBoxGenerator GetSelectionBoxGenerator(this Slide slide) {
            // If nothing is inherited, the slide looks for a Board visual ancestor and installs a
            // new generator there. With no Board ancestor the result is null, and ClearAndSelect
            // and Reselect then return without doing anything.
            var generator = (ISelectionBoxGenerator) slide.GetValue(SelectionBoxGeneratorProperty);
            if (generator == null) {
                var board = slide.VisualAncestor<Board>();
                if (board != null) {
                    generator = new SelectionBoxGenerator();
                    board.SetSelectionBoxGenerator(generator);
                }
            }
            return generator;
        }

        /// <summary>
        ///     获取生成器 ISelectionBoxGenerator 的实例。 在需要时，该实例用来在元素选择时生成选择框。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <returns>ISelectionBoxGenerator 的实例。</returns>
        public static ISelectionBoxGenerator GetSelectionBoxGenerator(this Element element) {
            // Same lookup as the Slide overload, seen from an element; AppendSelect and
            // AppendUnselect call it on the first element of their input, so a null result makes
            // them return silently.
            var generator = (ISelectionBoxGenerator) element.GetValue(SelectionBoxGeneratorProperty);
            if (generator == null) {
                var board = element.VisualAncestor<Board>();
                if (board != null) {
                    generator = new SelectionBoxGenerator();
                    board.SetSelectionBoxGenerator(generator);
                }
            }
            return generator;
        }

        /// <summary>
        ///     获取选择框所在的 ISelectionOperator 容器。
        /// </summary>
        /// <param name="box">选择框。</param>
        /// <returns>含有 box 的 ISelectionOperator。</returns>
        public static ISelectionOperator GetSelectionOperator(this ISelectionBox box) {
            // Finds the nearest SelectionOperator visual ancestor; the cast requires the box to be
            // a DependencyObject, and a box not hosted in a SelectionOperator raises
            // InvalidOperationException.
            var container = ((DependencyObject) box).VisualAncestor<SelectionOperator>();
            if (container == null) {
                throw new InvalidOperationException("选择框不在一个可以呈现并操作的容器中。");
            }
            return container;
        }

        /// <summary>
        ///     选择一个元素。
        /// </summary>
        /// <param name="element">所要选择的元素。</param>
        public static void Select(this Element element) {
            // Selects an element that may be nested inside GroupElements: the outermost element
            // replaces the slide's whole selection, then each group along the path selects its
            // child from the outside in.
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            // Holds (group, child) pairs collected while climbing; popping them later reverses the
            // order, so the outermost group acts first.
            var groupStacks = new Stack<KeyValuePair<GroupElement, Element>>();
            FrameworkElement x = element;
            do {
                // 获取元素的父容器
                var parent = x.Parent as FrameworkElement;

                // 如果是 画板（父容器为 ElementCanvas）
                if (parent == null || parent is ElementCanvas) {

                    // Here x is the top of the chain and must be an Element, or the cast throws
                    // InvalidCastException.
                    var slideElement = (Element) x;
                    var slide = Slide.GetSlide(slideElement);

                    if (slide != null) {
                        // Without a slide, the slide selection is left unchanged, but the groups
                        // collected below still run InnerSelect.
                        slide.ClearAndSelect(slideElement);
                    }
                    break;
                }

                // 如果是 元素（GroupElement不用处理，因为嵌套情况下元素被真正包含在GroupElement的祖先容器里）
                if (x is Element && !(parent is GroupElement)) {
                    // A non-group parent of an Element is skipped so the grandparent is examined
                    // instead. Example: element E inside panel P inside group G gives parent P,
                    // which becomes G, so the pair (G, E) is pushed.
                    parent = parent.Parent as FrameworkElement;
                }

                var child = x as Element;
                var container = parent as GroupElement;
                // Only an Element child with a GroupElement above it is recorded; other steps just
                // keep climbing.
                if (child != null && container != null) {
                    groupStacks.Push(new KeyValuePair<GroupElement, Element>(container, child));
                }

                x = parent;
            } while (true);

            // Example: E in group G1 in group G2 on the canvas pushes (G1, E) then (G2, G1); after
            // G2 is selected on the slide, G2.InnerSelect(G1) runs before G1.InnerSelect(E).
            while (groupStacks.Any()) {
                var temp = groupStacks.Pop();
                temp.Key.InnerSelect(temp.Value);
            }
        }

        /// <summary>
        ///     向此 Slide 上的元素选择列表中追加元素，并向相关事件传递事件。
        /// </summary>
        /// <param name="slide">添加相关事件的载体。</param>
        /// <param name="elementsToSelect">所要选择的元素列表。</param>
        public static void AppendSelect([NotNull] this Slide slide, [NotNull] params Element[] elementsToSelect) {
            // Adds to the current selection without removing anything.
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }
            if (elementsToSelect == null) {
                throw new ArgumentNullException("elementsToSelect");
            }

            // 最外层组里的 Element
            elementsToSelect = FilterHitTest(elementsToSelect).TopGroupElements();
            //返回一个新的枚举数类型列表，该列表仅当位于第一个序列时才包含序列的元素。 
            elementsToSelect = elementsToSelect.Except(slide.SelectedElements()).ToArray();

            // Hidden, collapsed or non-hit-testable elements and elements already selected are
            // gone by now; if nothing is left, the method returns without raising an event.
            if (!elementsToSelect.Any()) {
                return;
            }

            // 寻找[可以]生成选择框的生成器实例
            var generator = elementsToSelect.First().GetSelectionBoxGenerator();

            //如果生成器为空，返回!
            if (generator == null) {
                // With no Board ancestor for the first element the call returns silently, and
                // because this check comes before the IsLoaded check, an unloaded slide without a
                // Board does not throw.
                return;
            }

            if (!slide.IsLoaded) {
                throw new InvalidOperationException("不能选择一个并没有显示的 Slide 上的元素。");
            }

            // 选择它们，生成选择框
            slide.SelectAndAddCovers(elementsToSelect, generator);

            // 引发选择集合修改的事件
            slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.SelectedElements()));
        }

        /// <summary>
        ///     向此 Slide 上的元素非选择列表中追加元素，并向相关事件传递事件。
        /// </summary>
        /// <param name="slide">添加相关事件的载体。</param>
        /// <param name="elementsToUnselect">所要非选择的元素列表。</param>
        public static void AppendUnselect([NotNull] this Slide slide, [NotNull] params Element[] elementsToUnselect) {
            //验证参数是否为空
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }
            if (elementsToUnselect == null) {
                throw new ArgumentNullException("elementsToUnselect");
            }

            // 最外层组里的 Element
            elementsToUnselect = elementsToUnselect.TopGroupElements();
            // 取出在已选中元素列表里的那部份
            //把非选的那部分划分出来
            elementsToUnselect = elementsToUnselect.Where(slide.SelectedElements().Contains).ToArray();

            // 没什么可做的了
            if (!elementsToUnselect.Any()) {
                // Unlike AppendSelect, no hit-test filter is applied, so hidden or
                // non-hit-testable elements can still be unselected; only elements currently in
                // the selection list remain, and an empty result returns without an event.
                return;
            }

            // 寻找[可以]生成选择框的框生成器实例
            var generator = elementsToUnselect.First().GetSelectionBoxGenerator();

            //如果生成器为空，返回
            if (generator == null) {
                // Same silent return as in AppendSelect when the first element has no Board
                // ancestor.
                return;
            }

            if (!slide.IsLoaded) {
                throw new InvalidOperationException("不能取消选择一个并没有显示的 Slide 上的元素。");
            }

            // 取消选择它们，并移除选择框
            slide.UnselectAndRemoveCovers(elementsToUnselect, generator);

            // 引发选择集合修改的事件
            slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.SelectedElements()));
        }

        /// <summary>
        ///     向此 Slide 上的元素选择/非选择列表中追加元素。操作的结果是对那些已选择的取消选择，对那些未选择的进行选择， 并向相关事件传递事件。
        ///     如果 elementsToSwitch 含有未选择的元素，那么这些元素将被选择。 只有在 elementsToSwitch 中的所有元素都已被选择时，才将他们取消选择。
        /// </summary>
        /// <param name="slide">添加相关事件的载体。</param>
        /// <param name="elementToSwitch">所要转换列表的元素列表。</param>
        public static void AppendSwitchingSelection([NotNull] this Slide slide, [NotNull] Element[] elementToSwitch) {
            //验证参数是否为空
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }
            if (elementToSwitch == null) {
                throw new ArgumentNullException("elementToSwitch");
            }

            // 获得最外层组元素
            elementToSwitch = elementToSwitch.TopGroupElements();

            // Any element not yet selected sends the whole array to AppendSelect, which drops
            // those already selected, so the result is a union. Example: A selected and B not
            // gives B added and A kept. Only when every element is already selected, or the array
            // is empty, does AppendUnselect run; for an empty array it finds nothing and returns.
            if (elementToSwitch.Any(x => !slide.SelectedElements().Contains(x))) {
                //进行选中操纵
                slide.AppendSelect(FilterHitTest(elementToSwitch).ToArray());
            }

            // 如果所有的都被选中了，就进行非选操作
            else {
                //进行非选操作
                slide.AppendUnselect(elementToSwitch);
            }
        }

        /// <summary>
        ///     此 Slide 上的所有元素不再选择，将 elementsToSelect追加到元素选择列表中，并向相关事件传递事件。
        /// </summary>
        /// <param name="slide">添加相关事件的载体。</param>
        /// <param name="elementsToSelect">所要选择的元素列表。</param>
        public static void ClearAndSelect([NotNull] this Slide slide, [NotNull] params Element[] elementsToSelect) {
            //验证参数是否为空
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }
            if (elementsToSelect == null) {
                throw new ArgumentNullException("elementsToSelect");
            }

            // 最外层组里的 Element
            elementsToSelect = FilterHitTest(elementsToSelect).TopGroupElements();
            //全部的选择
            //清除所在组的所有元素
            var elementsToUnselect = slide.SelectedElements().Except(elementsToSelect).ToArray(); // 已选择了的，筛选出所有可以取消选择的
            // The unselect set must be computed before this line overwrites elementsToSelect, so
            // requested elements that are already selected stay selected. Example: selected {A,
            // B}, request {B, C}: A is unselected, C is selected, and B is untouched and gets no
            // callbacks.
            elementsToSelect = elementsToSelect.Except(slide.SelectedElements()).ToArray(); // 所有可以被选择的

            // 没什么可做的了
            if (!elementsToUnselect.Any() && !elementsToSelect.Any()) {
                // Returns without an event when the filtered request and the current selection
                // hold the same elements.
                return;
            }

            // 寻找[可以]生成选择框的生成器实例
            var generator = slide.GetSelectionBoxGenerator();
            // The generator is looked up from the slide rather than from an element, so an empty
            // request can still clear the selection.
            if (generator == null) {
                //返回结果
                return;
            }

            // Unselection runs before selection below, so boxes of the old selection are removed
            // before new ones are added.
            if (!slide.IsLoaded) {
                throw new InvalidOperationException("不能选择一个并没有显示的 Slide 上的元素。");
            }

            //取消元素可选、移除选择框
            slide.UnselectAndRemoveCovers(elementsToUnselect, generator);
            // 选择元素，添加选择框
            slide.SelectAndAddCovers(elementsToSelect, generator);

            // 引发选择集合修改的事件
            slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.SelectedElements()));
        }

        /// <summary>
        ///     向此 Slide 上的元素选择列表中设置已选择元素，已被选择的元素且不在设置的范围内都将被取消选择，并向相关事件传递事件。
        /// </summary>
        /// <param name="slide">添加相关事件的载体。</param>
        /// <param name="elementsToSelect">所要选择的元素列表。</param>
        public static void Reselect([NotNull] this Slide slide, [NotNull] params Element[] elementsToSelect) {
            //传递到其他的函数进行处理
            slide.Reselect((IList<Element>) elementsToSelect);
        }

        /// <summary>
        ///     向此 Slide 上的元素选择列表中设置已选择元素，已被选择的元素且不在设置的范围内都将被取消选择，并向相关事件传递事件。
        /// </summary>
        /// <param name="slide">添加相关事件的载体。</param>
        /// <param name="elementsToSelect">所要选择的元素列表。</param>
        public static void Reselect([NotNull] this Slide slide, [NotNull] IList<Element> elementsToSelect) {
            //参数分析
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }
            if (elementsToSelect == null) {
                throw new ArgumentNullException("elementsToSelect");
            }

            // Unlike ClearAndSelect, no diff is taken: every selected element is unselected and
            // every requested element reselected, so boxes are rebuilt even for elements in both
            // lists.
            elementsToSelect = FilterHitTest(elementsToSelect).TopGroupElements();
            // ToArray snapshots the selection before UnselectAndRemoveCovers mutates the list.
            var elementsToUnselect = slide.SelectedElements().ToArray();

            // 没什么可做的了
            if (!elementsToUnselect.Any() && !elementsToSelect.Any()) {
                // Only an empty selection together with an empty filtered request counts as
                // nothing to do.
                return;
            }

            // 寻找[可以]生成选择框的生成器实例
            var generator = slide.GetSelectionBoxGenerator();
            // With no Board ancestor there is no generator, and the call returns silently.
            if (generator == null) {
                return;
            }

            // Below, each list is passed as the other call's exclusion list, so an element in both
            // gets neither Unselected nor Selected even though its box is removed and recreated.
            if (!slide.IsLoaded) {
                throw new InvalidOperationException("不能重新选择一个并没有显示的 Slide 上的元素。");
            }

            //移除选择器、移除元素非选择器
            slide.UnselectAndRemoveCovers(elementsToUnselect, generator, elementsToSelect);
            // 选择元素，添加选择器
            slide.SelectAndAddCovers(elementsToSelect, generator, elementsToUnselect);

            // 如果两者之间有区别则引发选择集合修改的事件
            if (!elementsToSelect.SequenceEqual(elementsToUnselect)) {
                // SequenceEqual compares order as well as content, so the same elements in a
                // different order still raise the event, while the same elements in the same order
                // do not.
                slide.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(Slide.SelectionChangedEvent, slide.SelectedElements()));
            }
        }

        /// <summary>
        ///     选择并添加选择框。
        /// </summary>
        /// <param name="slide">所属于的slide</param>
        /// <param name="elementsToSelect">选择的元素列表</param>
        /// <param name="generator">生成器实例</param>
        /// <param name="elementsToUnselect">未被选择的元素列表</param>
        private static void SelectAndAddCovers(this Slide slide, IList<Element> elementsToSelect, ISelectionBoxGenerator generator, IList<Element> elementsToUnselect = null) {
            // Elements whose CanSelect is false are dropped here, after the callers' emptiness
            // checks, so they are never added, boxed or notified. The list is updated first, then
            // boxes are generated, then ISelectionSensitive elements get Selected; when
            // elementsToUnselect is null, ?. yields null, != true holds, and every element is
            // notified.
            if (elementsToSelect.Any()) {
                // 过滤不可选元素
                elementsToSelect = elementsToSelect.Where(x => GetCanSelect(x)).ToList();

                // 将元素加入已选择的列表
                slide.SelectedElements().AddRange(elementsToSelect);

                // 批量生成和添加选择框并挂接事件
                generator.AddSelectionBoxes(slide, elementsToSelect);

                // 为了节约，将写在可选元素循环里的生成器操作抽取出来，标记那些要进行生成和解除生成。
                foreach (var element in elementsToSelect.Where(x => elementsToUnselect?.Contains(x) != true)) {
                    // (可以实时阻止或取消选择)的元素
                    (element as ISelectionSensitive)?.Selected();
                }
            }
        }

        /// <summary>
        ///     取消选择元素，移除选择框。
        /// </summary>
        /// <param name="slide">所属于的slide</param>
        /// <param name="elementsToUnselect">取消选择的元素列表</param>
        /// <param name="generator">生成器实例</param>
        /// <param name="elementsToSelect">未被取消选择的元素列表</param>
        private static void UnselectAndRemoveCovers(this Slide slide, IList<Element> elementsToUnselect, ISelectionBoxGenerator generator, IList<Element> elementsToSelect = null) {
            // Mirror of SelectAndAddCovers: if any element is transforming, mouse and stylus
            // capture is released first; RemoveAll with Contains drops every matching entry, boxes
            // are removed, then Unselected goes to elements not in elementsToSelect, which is all
            // of them when it is null.
            if (elementsToUnselect.Any()) {
                // 理论上应该一起取消自己的捕获
                // 但受困于流水线设计，最后妥协方案是在这里判断Transforming！
                if (elementsToUnselect.Any(x => SlideSelectionExtensions.GetIsTransforming(x))) {
                    // 只管取消自己的捕获，暂不引发其他事件
                    Mouse.Capture(null);
                    Stylus.Capture(null);
                }

                // 将元素从已选择的列表中移除
                slide.SelectedElements().RemoveAll(elementsToUnselect.Contains);

                // 批量解除和移除选择框并挂接事件
                generator.RemoveSelectionBoxes(slide, elementsToUnselect);

                // 为了节约，将写在可选元素循环里的生成器操作抽取出来，标记那些要进行生成和解除生成。
                foreach (var element in elementsToUnselect.Where(x => elementsToSelect?.Contains(x) != true)) {
                    // (可以实时阻止或取消选择)的元素
                    (element as ISelectionSensitive)?.Unselected();
                }
            }
        }

        /// <summary>
        ///     为批量元素生成和添加选择框并挂接事件。
        /// </summary>
        /// <param name="generator">生成器实例。</param>
        /// <param name="slide">承载此元素的画页。</param>
        /// <param name="elementsToSelect">操作的元素列表。</param>
        public static void AddSelectionBoxes(this ISelectionBoxGenerator generator, Slide slide, IList<Element> elementsToSelect) {
            // The whole batch goes to GenerateSelectionBox in a single call.
            generator.GenerateSelectionBox(slide, elementsToSelect);
        }

        /// <summary>
        ///     为批量元素解除生成和移除选择框并解除挂接事件。
        /// </summary>
        /// <param name="generator">生成器实例。</param>
        /// <param name="slide">承载此元素的画页。</param>
        /// <param name="elementsToUnselect">操作的元素列表。</param>
        public static void RemoveSelectionBoxes(this ISelectionBoxGenerator generator, Slide slide, IList<Element> elementsToUnselect) {
            // The whole batch goes to DegenerateSelectionBox in a single call.
            generator.DegenerateSelectionBox(slide, elementsToUnselect);
        }

        /// <summary>
        ///     刷新此 Slide 上已选择元素的选择框。
        /// </summary>
        /// <param name="slide">操作的画页。</param>
        public static void RefreshSelectionBoxes(this Slide slide) {
            // Counterpart of HideSelectionBoxes. The direct cast to UIElement throws for an
            // operator that is not a UIElement, whereas HideSelectionBoxes skips such operators
            // through OfType.
            slide.GetSelectionOperators().ForEach(x => {
                // 先使其可见，让 SelectionOperator 内部 SelectionCover 的 ActualWidth 和 ActualHeight 为真，
                ((UIElement) x).Visibility = Visibility.Visible;
                // 再更新选择框以正确位置。
                x.OnSelectionUpdated();
            });
        }

        /// <summary>
        ///     隐藏此 Slide 上的已选择元素的选择框。
        /// </summary>
        /// <param name="slide">操作的画页。</param>
        public static void HideSelectionBoxes(this Slide slide) {
            // Collapsed takes the boxes out of layout without changing the selection list;
            // RefreshSelectionBoxes shows and repositions them again.
            slide.GetSelectionOperators().OfType<UIElement>().ForEach(x => x.Visibility = Visibility.Collapsed);
        }

        /// <summary>
        /// Lazily keeps elements that are hit-test visible and exactly Visible, so Hidden and
        /// Collapsed ones are excluded; every selecting path uses it, but AppendUnselect does not.
        /// </summary>
        private static IEnumerable<Element> FilterHitTest(IEnumerable<Element> elements) {
            return elements.Where(x => x.IsHitTestVisible && x.Visibility == Visibility.Visible);
        }
    }
}
