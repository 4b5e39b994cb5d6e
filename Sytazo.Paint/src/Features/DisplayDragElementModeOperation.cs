/*
 * Mode operation for mouse or pen drags on elements. A drag either clones the element or selection
 * and moves the copies, or translates the element itself, and every change goes through an undo
 * transaction. Taps and switching on or off are passed to an inner
 * SelectionForElementModeOperation. OnSwitchOn must run before any drag, because it fetches the
 * transformer for CurrentSlide. The drag started, delta, completed and canceled handlers share the
 * transformer, the transaction and the list of clones.
 */
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 用于移动方形选择框子元素操作的 <see cref="Mode"/>
    /// </summary>
    public class DisplayDragElementModeOperation : IModePrepareOperation, IModeTapOperation, IModeDragOperation
    {
        public DisplayDragElementModeOperation()
        {
            // With autoUnselect off, the original selection stays selected after its copies are
            // dragged out.
            this.autoUnselect = false;
        }

        public DisplayDragElementModeOperation(bool autoUnselect)
        {
            this.autoUnselect = autoUnselect;
        }

        public Slide CurrentSlide { get; set; }

        public void OnSwitchOn()
        {
            // CurrentSlide must be set before this call, because both the transformer and the
            // inner selection operation are taken from it.
            this.transformer = Transformer.GetTransformer(this.CurrentSlide);
            this.selectionOperation.CurrentSlide = this.CurrentSlide;
            this.selectionOperation.OnSwitchOn();
        }

        public void OnSwitchOff()
        {
            // Teardown runs in the reverse order of OnSwitchOn and drops the slide and transformer
            // references.
            this.selectionOperation.OnSwitchOff();
            this.selectionOperation.CurrentSlide = null;
            this.transformer = null;
        }

        public void OnTap(ModeInputEventArgs e)
        {
            this.selectionOperation.OnTap(e);
        }

        public void OnDragStarted(ModeInputDragEventArgs e)
        {
            // A drag with no element under it, such as one on empty canvas, is ignored.
            if (e.Element == null)
                return;
            if (!ShouldHandle(e.Element, e.Type))
                return;
            var provider = Board.GetUndoRedoProvider(this.CurrentSlide);
            // The transaction opens before any change, so adding clones and moving them are undone
            // or committed together.
            this.transaction = provider.BeginTransaction();
            var isSelected = e.Element.GetIsSelected();
            var selectedElements = this.CurrentSlide.GetSelectedElements();
            // A clone is made when an unselected element can be cloned, or when the element is
            // selected and every selected element can be cloned. Example: dragging a selected
            // clonable element while another selected element cannot be cloned takes the else
            // branch and moves only the dragged element.
            if ((!isSelected && e.Element.GetCanClone()) || (selectedElements.Contains(e.Element) && selectedElements.All(x => x.GetCanClone())))
            {
                Element[] elements;
                if (isSelected)
                {
                    // Each copy is taken at its final animation state.
                    elements = this.CurrentSlide.GetSelectedElements().Select(x => x.GetCounterpart(true)).ToArray();
                    if (this.autoUnselect)
                        this.CurrentSlide.Unselect();
                }
                else
                {
                    elements = new[] {e.Element.GetCounterpart(true)};
                }

                // The copies are added to the slide before the transform starts, and the
                // AddElementsOperation is recorded so that undo removes them. They are kept in
                // clonedElements so that a rollback can delete them from the slide.
                this.CurrentSlide.Add(elements);
                this.transformer.StartTransform(elements, TransformBehavior.Translate);
                provider.Insert(new AddElementsOperation(this.CurrentSlide, elements));
                this.clonedElements = elements;
            }
            else
            {
                // Without the Translate permission no transform starts, and delta calls still go to the
                // transformer.
                var selected = e.Element.GetPermittedTransform();
                if (selected.HasFlag(PermittedTransforms.Translate))
                {
                    this.transformer.StartTransform(e.Element, TransformBehavior.Translate);
                }
            }
        }

        public void OnDragDelta(ModeInputDragEventArgs e)
        {
            if (e.Element == null)
                return;
            if (!ShouldHandle(e.Element, e.Type))
                return;

            this.transformer.PerformTransform(e.OffsetToOrigin);
        }

        public void OnDragCompleted(ModeInputDragEventArgs e)
        {
            if (e.Element == null)
                return;
            if (!ShouldHandle(e.Element, e.Type))
                return;

            // When the virtual device is touch, the transform is completed with true, the
            // transaction is rolled back and any clones are removed, so the drag leaves no change.
            // Otherwise the transaction is committed.
            this.transformer.CompleteTransform(e.VirtualType == VirtualDeviceType.Touch);

            if (e.VirtualType == VirtualDeviceType.Touch)
            {
                this.transaction.Rollback();
                if (this.clonedElements?.Any() ?? false)
                    this.CurrentSlide.Remove(this.clonedElements);
            }
            else
            {
                this.transaction.Commit();
            }

            // Cleared so that clones from this drag are never removed by a later one.
            this.clonedElements = null;
        }

        public void OnDragCanceled(ModeInputDragEventArgs e)
        {
            if (e.Element == null)
                return;
            if (!ShouldHandle(e.Element, e.Type))
                return;

            // A cancel always discards the drag: the transform is completed with true, the
            // transaction is rolled back and any clones are removed.
            this.transformer.CompleteTransform(true);
            this.transaction.Rollback();
            if (this.clonedElements?.Any() ?? false)
                this.CurrentSlide.Remove(this.clonedElements);
            this.clonedElements = null;
        }

        [ContractAnnotation("element:null => false")]
        private static bool ShouldHandle([NotNull] Element element, DeviceType type)
        {
            // Touch input is never handled by this operation.
            if (type == DeviceType.Touch)
                return false;

            // This check comes before the lock check, so an element that can be cloned is handled
            // even when it is locked.
            if (element.GetCanClone())
                return true;

            if (element.GetIsLocked())
                return false;

            var disablesManipulation = (Slide.GetSlide(element)?.Parent as Board)?.GetSettings<ManipulationGestureSettings>() != null;

            if (type == DeviceType.Touch && disablesManipulation)
                return false;

            return true;
        }

        private readonly bool autoUnselect;
        private readonly SelectionForElementModeOperation selectionOperation = new SelectionForElementModeOperation();
        private Transformer transformer;
        private Documents.IUndoRedoTransaction transaction;
        private Element[] clonedElements;
    }
}
