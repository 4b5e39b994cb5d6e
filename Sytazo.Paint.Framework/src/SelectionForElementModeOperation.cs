/*
 * Handles taps and drags that land on an element while the selection tool is active. A tap
 * forwards to ISelectionTapping elements, then changes the selection with Shift/Ctrl toggle or
 * append rules and special handling for elements inside groups. A drag selects the element if
 * needed, then starts a translate through the slide's Transformer, which OnSwitchOn fetches and
 * OnSwitchOff drops. OnDragStarted sets the flags that CanClone reads during OnDragDelta and
 * OnDragCompleted. A Ctrl-drag past the offset tolerance shows a proxy and, on completion, adds
 * moved counterparts of the selection in a single undo transaction. Shift limits movement to the
 * dominant axis.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows;
using Sytazo.Windows.Input;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 选择工具绑定于元素时使用的操作
    /// </summary>
    public sealed class SelectionForElementModeOperation : IModePrepareOperation, IModeOperation,
        IModeTapOperation, IModeDragOperation
    {
        /// <summary>
        /// Only valid between OnSwitchOn and OnSwitchOff; the drag handlers use it without a null
        /// check.
        /// </summary>
        private Transformer               transformer;
        private bool                      _hasFixed;
        /// <summary>
        /// Latches to true once the pointer has moved past _offsetTolerance; cloning requires it.
        /// </summary>
        private bool                      _isDraggedToOffset;
        private bool                      _isInnerSelected;
        private double                    _offsetTolerance;
        private Slide                     _currentSlide;

        /// <summary>
        /// Left null unless set; a null delegate does not block cloning (see OnDragStarted).
        /// </summary>
        private Func<bool>? _canCloneCore;

        /// <inheritdoc />
        public Slide CurrentSlide { get => _currentSlide; set => _currentSlide = value; }

        /// <inheritdoc />
        public void OnSwitchOn()
        {
            transformer = Transformer.GetTransformer(CurrentSlide);
        }

        /// <inheritdoc />
        public void OnSwitchOff()
        {
            transformer = null;
        }

        /// <inheritdoc />
        public void OnTap(ModeInputEventArgs e)
        {
            if (e.VirtualType == VirtualDeviceType.Eraser)
            {
                return;
            }
            // The nearest Element above the visual that was hit, which can be a child inside a
            // group, unlike e.Element.
            var hitElement = e.HittedSource.VisualAncestor<Element>();
            // Evaluated before any Tapped handler runs, so it reflects the inner-selection state
            // at the moment of the tap.
            bool groupInnerElementSelected = groupInnerElementHitTest(hitElement);
            
            // Also captured before Tapped, so a handler that changes the selection does not affect
            // the button checks below.
            bool isSelected = CurrentSlide.GetSelectedElements().Contains(e.Element);
            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                // With touch, only an element that was already selected receives Tapped, so the
                // first tap selects and a later tap reaches the element.
                if (isSelected && e.Element is ISelectionTapping tappingElement)
                {
                    tappingElement.Tapped(e);
                }
            }
            else
            {
                // With other devices every tap is forwarded, except a Button2 tap on an already
                // selected element.
                if (e.Button != DeviceButton.Button2 || !isSelected)
                {
                    if (e.Element is ISelectionTapping tappingElement)
                    {
                        tappingElement.Tapped(e);
                    }
                }
            }
            
            // 如果组内元素被选中，取消选择除当前元素以外的其他元素
            if (groupInnerElementHitTest(hitElement))
            {
                // Reached when the hit element is inner-selected after Tapped ran, including one
                // that the tap itself just inner-selected.
                CurrentSlide.AppendUnselect(CurrentSlide.GetSelectedElements().Where(ee => ee != e.Element).ToArray());
                return;
            }
            // Inner-selected before the tap but no longer after it: the selection is left
            // unchanged.
            if (groupInnerElementSelected)
            {
                return;
            }

            if (WithShift || WithCtrl)
            {
                // 需要按下了 Ctrl 或者 Shift 键

                // 涉及到组对象操作的，需要清除内部选中框
                CurrentSlide.GetSelectedElements().OfType<GroupElementBase>().ToList().ForEach(groupElement =>
                {
                    groupElement.RemoveInnerSelectionBoxes();
                });
                // 追加或反选元素
                if (e.Button == DeviceButton.Button1)
                {
                    // Button1 toggles the element; other buttons only add it, so a modified
                    // right-click never deselects.
                    CurrentSlide.SwitchElementSelection(e.Element);
                }
                else
                {
                    CurrentSlide.AppendSelect(e.Element);
                }
            }
            else
            {
                // && binds tighter than ||, so this means Button1, or Button2 on an unselected
                // element whose position lies outside every selected element's bounds; a
                // right-click inside the current selection keeps it.
                if (e.Button == DeviceButton.Button1
                 || e.Button == DeviceButton.Button2 && !e.Element.GetIsSelected()
                                                     && !CurrentSlide.GetSelectedElements().Any(element =>
                                                         element.Bounds.Contains(e.Position)))
                {
                    // 直接清除已选并选择该元素
                    CurrentSlide.ClearAndSelect(e.Element);
                }
            }

            bool groupInnerElementHitTest(Element element)
            {
                // True only for a non-null element that belongs to a group and is currently
                // inner-selected there.
                return element != null && element.IsGroupInnerElement() && element.IsGroupInnerSelected();
            }
        }

        /// <inheritdoc />
        public void OnDragStarted(ModeInputDragEventArgs e)
        {
            GroupElementBase groupElementBase = e.Element as GroupElementBase;
            // A group counts as inner-selected when its InnerSelections sequence has at least one
            // item.
            if (groupElementBase != null && groupElementBase.InnerSelections.Count() > 0)
            {
                _isInnerSelected = true;
            }
            else
            {
                _isInnerSelected = false;
            }
            
            if ((WithShift || WithCtrl) && !_isInnerSelected)
            {
                if (!e.Element.GetIsSelected())
                {
                    // The tolerance is 16 divided by the content scale: scale 2 gives 8, scale 0.5
                    // gives 32.
                    _offsetTolerance =
                        16d / Board.GetContentScale(CurrentSlide);
                    // A pointer that is already that far from the origin counts as moved at once.
                    _isDraggedToOffset = e.OffsetToOrigin.Length >= _offsetTolerance;
                    CurrentSlide.ClearAndSelect(e.Element);
                }
                else
                {
                    // For an already selected element the tolerance is 0 and the flag is set, so a
                    // Ctrl-drag can clone from the first delta.
                    _offsetTolerance = 0d;
                    _isDraggedToOffset = true;
                    CurrentSlide.AppendSelect(e.Element);
                }
            }
            else if (!e.Element.GetIsSelected())
            {
                CurrentSlide.ClearAndSelect(e.Element);
            }

            // A missing delegate yields null, and null != false is true, so only a delegate that
            // returns false blocks cloning.
            _hasFixed = CanCloneCore?.Invoke() != false;
            
            switch (e.Element)
            {
                // Applies only to a group whose InnerSelections is non-empty; otherwise the group
                // is translated as a whole below.
                case GroupElementBase groupControlBase when _isInnerSelected:

                    if (groupControlBase.Elements.Any(innerElement => innerElement.IsGroupInnerSelected()))
                    {
                        var groupInnerElement = e.HittedSource.VisualAncestor<Element>() ;
                        // A hit outside any element returns without starting a transform.
                        if (groupInnerElement == null)
                        {
                            return;
                        }
                        
                        groupInnerElement = groupInnerElement.FindGroupControlledChildOrRootElement();
                        
                        if (groupInnerElement.IsGroupInnerSelected())
                        {
                            // Every inner-selected child that permits translation is moved, not
                            // only the one that was hit.
                            Element[] elements = groupControlBase.Elements.Where(groupInnerElement =>
                                    groupInnerElement.IsGroupInnerSelected()
                                 && groupInnerElement.GetPermittedTransform().HasFlag(PermittedTransforms.Translate))
                               .ToArray();
                            transformer.StartTransform(elements, TransformBehavior.Translate,
                                TransformStepKind.RelativeToOrigin, false);
                        }
                        else
                        {
                            // All inner flags are cleared before InnerSelect, so only the newly
                            // hit child remains inner-selected.
                            groupControlBase.Elements.ForEach(element =>
                            {
                                element.SetIsGroupInnerSelected(false);
                            });
                            groupControlBase.InnerSelect(groupInnerElement);
                            var permittedTransform = groupInnerElement.GetPermittedTransform();
                            if (permittedTransform.HasFlag(PermittedTransforms.Translate))
                            {
                                transformer.StartTransform(groupInnerElement, TransformBehavior.Translate,
                                    TransformStepKind.RelativeToOrigin, false);
                            }
                        }

                        // Returning here keeps the group itself from being translated.
                        return;
                    }

                    // No child carries the inner-selected flag, so control falls through to
                    // translating e.Element.
                    break;
            }

            PermittedTransforms permitted = e.Element.GetPermittedTransform();

            if (permitted.HasFlag(PermittedTransforms.Translate))
            {
                transformer.StartTransform(e.Element, TransformBehavior.Translate, TransformStepKind.RelativeToOrigin,
                    false);
            }
        }

        /// <inheritdoc />
        public void OnDragDelta(ModeInputDragEventArgs e)
        {
            // Uses a strict comparison, unlike the >= in OnDragStarted, and never resets the flag
            // once it is true.
            _isDraggedToOffset = _isDraggedToOffset || e.OffsetToOrigin.Length > _offsetTolerance;

            // Re-evaluated on every delta, so pressing or releasing Ctrl mid-drag switches the
            // proxy on or off.
            transformer.ProxyBehavior = CanClone() ? TransformProxyBehavior.ProxyWithBody : TransformProxyBehavior.None;

            Vector vectorOffset = GetModifieredOffset(e.OffsetToOrigin);
            transformer.PerformTransform(vectorOffset);
        }

        /// <inheritdoc />
        public void OnDragCompleted(ModeInputDragEventArgs e)
        {
            _isDraggedToOffset = _isDraggedToOffset || e.OffsetToOrigin.Length > _offsetTolerance;

            if (CanClone())
            {
                // Counterparts of the unlocked selected elements; elements whose counterpart is
                // null are skipped.
                Element[] srcs = CurrentSlide.GetSelectedElements().Where(x => !x.GetIsLocked())
                   .Select(x => x.GetCounterpart()).Where(x => x != null).ToArray();

                if (srcs.Any())
                {
                    // The originals' transform is ended with true, the argument OnDragCanceled
                    // also passes, before the counterparts are moved.
                    transformer.CompleteTransform(true);
                    transformer.ProxyBehavior = TransformProxyBehavior.None;

                    // Adding and moving the counterparts happen in one transaction, so they are
                    // recorded together.
                    using (IUndoRedoTransaction transaction =
                           Board.GetUndoRedoProvider(e.Element).BeginTransaction())
                    {
                        CurrentSlide.Add(srcs);
                        transaction.Insert(new AddElementsOperation(CurrentSlide, srcs));

                        CurrentSlide.ClearAndSelect(srcs);
                        transformer.StartTransform(srcs, TransformBehavior.Translate,
                            TransformStepKind.RelativeToOrigin, true);
                        // The counterparts receive the same Shift-constrained offset the drag
                        // produced.
                        transformer.PerformTransform(GetModifieredOffset(e.OffsetToOrigin));
                        transformer.CompleteTransform(false);

                        transaction.Commit();
                    }

                    // This return skips the normal completion below, which has already been done
                    // for the originals.
                    return;
                }
                else
                {
                    // With nothing to clone, the proxy is turned off and the offset applied again
                    // before the normal completion.
                    transformer.ProxyBehavior = TransformProxyBehavior.None;
                    transformer.PerformTransform(GetModifieredOffset(e.OffsetToOrigin));
                }
            }

            try
            {
                transformer.CompleteTransform(false);
            }
            finally
            {
                // In a finally block, so the proxy is reset even if CompleteTransform throws.
                transformer.ProxyBehavior = TransformProxyBehavior.None;
            }
        }

        /// <inheritdoc />
        public void OnDragCanceled(ModeInputDragEventArgs e)
        {
            transformer.ProxyBehavior = TransformProxyBehavior.None;
            transformer.CompleteTransform(true);
        }

        private bool CanClone()
        {
            // All four must hold: moved far enough, Ctrl held now, cloning permitted at drag
            // start, and no group inner selection.
            return _isDraggedToOffset && WithCtrl && _hasFixed && !_isInnerSelected;
        }

        /// <summary>
        /// 获取或设置判断拖动时是否允许复制元素的委托
        /// </summary>
        public Func<bool>? CanCloneCore
        {
            get { return _canCloneCore; }
            set { _canCloneCore = value; }
        }


        private static Vector GetModifieredOffset(Vector offsetToOrigin)
        {
            Vector vectorOffset;
            if (WithShift)
            {
                // The larger component is kept: (30,-10) becomes (30,0) and (-4,12) becomes
                // (0,12); a tie such as (5,-5) keeps X.
                vectorOffset = Math.Abs(offsetToOrigin.X) >= Math.Abs(offsetToOrigin.Y)
                    ? new Vector(offsetToOrigin.X, 0)
                    : new Vector(0, offsetToOrigin.Y);
            }
            else
            {
                vectorOffset = offsetToOrigin;
            }

            return vectorOffset;
        }


        private static bool WithShift => Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
        private static bool WithCtrl => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
    }
}
