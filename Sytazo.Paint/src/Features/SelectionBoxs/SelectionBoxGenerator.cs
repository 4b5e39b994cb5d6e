/*
 * Creates the selection boxes shown for selected elements and removes them again. Each box is
 * stored on its element through an attached property and added to the outer visuals of the slide's
 * selection box layer. Unselecting reads that property back and lets DegenerateSelectionBoxCore
 * decide whether the box is removed, replaced or only refreshed. A generator can be cloned into a
 * simulated copy that keeps its boxes under a second attached property, so the simulated and
 * editing boxes of one element do not overwrite each other. Derived classes choose the box per
 * element, the filtering and the degenerate result through the virtual methods.
 */
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.SelectionBoxs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 提供为具体的元素类型构建对应的选择框的功能
    /// </summary>
    /// <remarks>
    /// 该类的派生必须继承此类
    /// </remarks>
    public class SelectionBoxGenerator : ISelectionBoxGenerator, ISimulatedSelectionBoxGenerator, ISelectionBoxGenerator2
    {
        private bool _isSimulated;
        /// <summary>
        /// _fixedNow locks IsSimulated. It becomes true on the first generate or degenerate call,
        /// or on the first real change of IsSimulated.
        /// </summary>
        private bool _fixedNow;

        /// <summary>
        /// 是否是形状的克隆体，不具有实际的功能
        /// </summary>
        private bool IsSimulated
        {
            get => _isSimulated;
            set
            {
                // Assigning the current value is ignored even after locking, so only a real change
                // can throw.
                if (value == _isSimulated)
                {
                    return;
                }

                if (_fixedNow)
                {
                    throw new InvalidOperationException("IsSimulated property cannot be modified after set.");
                }

                // 这里是在创建实例后，紧跟着立即返回的，如果不直接赋值，而是用ChangeValue会导致SelectionBoxGenerator在IsSimulated值未被初始化的时候setesimulatedSelectionBox导致替代的属性内容挂到了Element上
                _isSimulated = value;
                // The flag can therefore change at most once in an instance's life; the copy
                // method resets the lock on the clone before setting it.
                _fixedNow = true;
            }
        }

        bool ISimulatedSelectionBoxGenerator.IsSimulated => IsSimulated;

        /// <summary>
        /// Both boxes are registered as attached properties so any element can carry its box, with
        /// the editing and simulated boxes in separate slots.
        /// </summary>
        private static readonly DependencyProperty EditingSelectionBoxProperty =
            DependencyProperty.RegisterAttached
            (
                "SelectionBox",
                typeof(ISelectionBox),
                typeof(ISelectionBoxGenerator),
                new PropertyMetadata(null)
            );

        private static readonly DependencyProperty SimulatedSelectionBoxProperty =
            DependencyProperty.RegisterAttached
            (
                "SimulatedSelectionBox",
                typeof(ISelectionBox),
                typeof(ISelectionBoxGenerator),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// The slot is chosen on each access, which is why IsSimulated must stay fixed once boxes
        /// are stored. Otherwise a stored box could no longer be found or cleared.
        /// </summary>
        private DependencyProperty CurrentSelectionBoxProperty
        {
            get => IsSimulated ? SimulatedSelectionBoxProperty : EditingSelectionBoxProperty;
        }

        ISimulatedSelectionBoxGenerator ISimulatedSelectionBoxGenerator.GetSimulatedGeneratorCopy()
        {
            // MemberwiseClone copies fields shallowly, so reference fields of derived generators
            // are shared with the original. Only the clone's lock is reset and its IsSimulated
            // set, which leaves the original unchanged.
            var instance = (SelectionBoxGenerator) MemberwiseClone();
            instance._fixedNow = false;
            instance.IsSimulated = true;

            return instance;
        }

        /// <summary>
        /// 为目标图形创建 SelectionBox
        /// </summary>
        /// <param name="slide">提供创建 SelectionBox 的图形。</param>
        /// <param name="elementsToSelect">要选择的元素列表。</param>
        /// <exception cref="ArgumentNullException"><paramref name="slide"/> 或 <paramref name="elementsToSelect"/> 参数为空。</exception>
        void ISelectionBoxGenerator.GenerateSelectionBox(Slide slide, IList<Element> elementsToSelect)
        {
            // IsSimulated is locked before the arguments are validated, so even a call that throws
            // on null fixes the mode.
            _fixedNow = true;
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            if (elementsToSelect == null) throw new ArgumentNullException(nameof(elementsToSelect));

            // Only elements returned by OnFilter get a box. A null box ends the whole call and
            // leaves the remaining elements without boxes.
            foreach (var element in OnFilter(slide, elementsToSelect))
            {
                var box = GenerateSelectionBoxCore(element);
                if (box == null)
                {
                    return;
                }

                // The box is stored on the element so DegenerateSelectionBox, ShowSelectionBox and
                // HideSelectionBox can find it later.
                element.SetValue(CurrentSelectionBoxProperty, box);
                AddSelectionBoxToSlide(slide, box);
            }
        }

        /// <summary>
        /// 为目标图形创建 SelectionBox
        /// </summary>
        /// <param name="slide">提供创建 SelectionBox 的图形。</param>
        /// <param name="elementsToUnselect">要取消选择的元素列表。</param>
        /// <exception cref="ArgumentNullException"><paramref name="slide"/> 或 <paramref name="elementsToUnselect"/> 参数为空。</exception>
        void ISelectionBoxGenerator.DegenerateSelectionBox(Slide slide, IList<Element> elementsToUnselect)
        {
            _fixedNow = true;
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            if (elementsToUnselect == null) throw new ArgumentNullException(nameof(elementsToUnselect));

            // These elements are not passed through OnFilter; any element that never received a
            // box is skipped below.
            foreach (var element in elementsToUnselect)
            {
                var box = (ISelectionBox) element.GetValue(CurrentSelectionBoxProperty);
                if (box != null)
                {
                    // The slot is cleared before DegenerateSelectionBoxCore runs, so the element
                    // no longer points at the old box whatever the result.
                    element.ClearValue(CurrentSelectionBoxProperty);

                    var newBox = DegenerateSelectionBoxCore(box, element);
                    if (newBox == null)
                    {
                        // A null result, which is the default, removes the old box from the layer.
                        RemoveSelectionBoxFromSlide(slide, box);
                    }
                    else if (!Equals(newBox, box))
                    {
                        // Every element of the replacement box is pointed at it, so elements that
                        // stay selected move from the old box to the new one before the visuals
                        // are swapped.
                        newBox.SelectedElements.ForEach(x => x.SetValue(CurrentSelectionBoxProperty, newBox));
                        
                        RemoveSelectionBoxFromSlide(slide, box);
                        AddSelectionBoxToSlide(slide, newBox);
                    }
                    else
                    {
                        // When the same box is kept, the operator showing that box, if there is
                        // one, is told its selection changed, for example after the element was
                        // removed from the box's SelectedElements.
                        slide.GetSelectionOperators().OfType<ISelectionOperator>()
                            .FirstOrDefault(x => Equals(x.Box, box))?.OnSelectionUpdated();
                    }
                }
            }
        }

        /// <summary>
        /// 生成选择框的核心方法
        /// </summary>
        /// <param name="element"></param>
        /// <returns>选择框</returns>
        /// <remarks>
        /// 不要返回 null，否则对应的行为可能会是未定义的。
        /// 如果之前已为 <paramref name="element"/> 生成过选择框，这个方法将生成新的选择框。
        /// 子类可以通过 override 此方法以实现为特定类型的元素生成选择框。
        /// </remarks>
        [CanBeNull]
        protected virtual ISelectionBox GenerateSelectionBoxCore(Element element)
        {
            // By default each element gets its own GeneralSelectionBox that holds just that
            // element.
            var box = new GeneralSelectionBox();
            box.SelectedElements = new[] {element};
            return box;
        }

        /// <summary>
        /// 取消选中创建选择框的方法
        /// </summary>
        /// <param name="box">要之前用于创建的选框，如果只是想移除某个元素而不是完全移除选框，那么只需要进行 SelectedElements 的移除操作即可。
        /// 如果连 box 都要移除，返回 null 即可</param>
        /// <param name="element">要取消选择的元素</param>
        /// <returns>新的框，如果不需要重新创建选择框，可以返回 null</returns>
        [CanBeNull]
        protected virtual ISelectionBox DegenerateSelectionBoxCore(ISelectionBox box, Element element)
        {
            // Returning null removes the box completely on unselect.
            return null;
        }

        /// <summary>
        /// 对进行创建的元素进行过滤，过滤后的返回值为真正创建的
        /// </summary>
        /// <param name="slide">当前使用的页面</param>
        /// <param name="elements">进行选择的元素</param>
        /// <returns>过滤后的对象</returns>
        protected virtual IEnumerable<Element> OnFilter(Slide slide, IList<Element> elements) => elements;

        private void AddSelectionBoxToSlide(Slide slide, ISelectionBox box)
        {
            // A box that is not a FrameworkElement throws ArgumentException. A missing layer or
            // OuterVisuals collection throws only when DebuggingProperties.IsDebug is set;
            // otherwise the box is not shown and no error is raised.
            var layer = slide.GetAttachedSelectionBoxLayer();
            var element = box as FrameworkElement;

            if (element is not null)
            {
                if (layer?.OuterVisuals is not null)
                {
                    layer.OuterVisuals.Add(element);
                }
                else if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("添加选择框，没有在页面找到可以附加的选择框层级，是否页面正在销毁或者没初始化");
                }
            }
            else
            {
                throw new ArgumentException($"ISelectionBox={box?.GetType().FullName ?? "<Null>"}不是FrameworkElement有效的类型");
            }
        }

        private static void RemoveSelectionBoxFromSlide(Slide slide, ISelectionBox box)
        {
            if (box is FrameworkElement element)
            {
                // Removal looks up the layer with GetSelectionBoxLayer, not the attached variant
                // used when adding, and calls DetachSelectionBoxLayerWhenEmpty after each removal.
                var layer = slide.GetSelectionBoxLayer();

                if (layer is not null)
                {
                    layer.OuterVisuals?.Remove(element);
                    slide.DetachSelectionBoxLayerWhenEmpty();
                }
                else if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("添加选择框，没有在页面找到可以附加的选择框层级，是否页面正在销毁或者没初始化");
                }
            }
            else
            {
                throw new ArgumentException($"ISelectionBox={box?.GetType().FullName ?? "<Null>"}不是FrameworkElement有效的类型");
            }
        }

        /// <summary>
        /// 为该元素生成一个临时的选择框
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public ISelectionBox GenerateSelectionBox(Element element)
            => GenerateSelectionBoxCore(element);

        /// <summary>
        /// 显示元素的选择框
        /// </summary>
        /// <param name="element"></param>
        public void ShowSelectionBox(Element element)
        {
            // Only the opacity changes, so the box stays in the layer and keeps its layout and hit
            // testing. The box is read from the slot that matches IsSimulated.
            var box = (FrameworkElement) element.GetValue(CurrentSelectionBoxProperty);
            if (box != null)
            {
                box.Opacity = 1;
            }
        }

        /// <summary>
        /// 隐藏元素的选择框
        /// </summary>
        /// <param name="element"></param>
        public void HideSelectionBox(Element element)
        {
            // Hiding sets the opacity to 0 without removing the box, and elements without a stored
            // box are ignored.
            var box = (FrameworkElement) element.GetValue(CurrentSelectionBoxProperty);
            if (box != null)
            {
                box.Opacity = 0;
            }
        }
    }
}
