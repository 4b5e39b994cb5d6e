/*
 * Fans a mode's lifecycle and input callbacks out to a list of operation objects, so each
 * operation receives only the events of the interfaces it implements. On switch-on, every
 * operation is first given the mode's current slide, and only then do prepare operations run their
 * own switch-on. On switch-off the order is reversed and the slide is cleared last.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint
{
    public abstract class CompositeMode : Mode
    {
        /// <summary>
        /// Created on the first read of ModeOperations, so subclasses can add to it without
        /// allocating it first; assigning null makes the next read create a fresh empty list.
        /// </summary>
        private List<IModeOperation> _modeOperations;

        protected List<IModeOperation> ModeOperations
        {
            get { return _modeOperations ?? (_modeOperations = new List<IModeOperation>()); }
            set { _modeOperations = value; }
        }

        /// <summary>
        /// Filters the list down to operations of the requested interface and calls deliver on each
        /// one through ForEachWithPaintException, passing the interface's type name in the failure
        /// message.
        /// </summary>
        protected void DeliverEvents<TModeOperation>(System.Action<TModeOperation> deliver) where TModeOperation : class, IModeOperation
        {
            var operations = ModeOperations;
            if (operations == null || !operations.Any()) return;

            //异常隔离
            operations.OfType<TModeOperation>().ForEachWithPaintException(deliver,string.Format("Failed to deliver mode event for {0}.",typeof(TModeOperation).Name));
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();

            // Must come before the prepare step below, because prepare operations such as the
            // cursor handler read CurrentSlide in their own OnSwitchOn.
            DeliverEvents<IModeOperation>(o => o.CurrentSlide = CurrentSlide);

            DeliverEvents<IModePrepareOperation>(o => o.OnSwitchOn());
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();

            // The finally block clears the slide even if a prepare operation throws while
            // switching off, and it runs after them so they can still reach the slide during
            // cleanup.
            try
            {
                DeliverEvents<IModePrepareOperation>(o => o.OnSwitchOff());
            }
            finally
            {
                DeliverEvents<IModeOperation>(o => o.CurrentSlide = null);
            }
        }

        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            DeliverEvents<IModeInputPrepareOperation>(o => o.OnInputStarting(e));
        }

        protected override void OnInputCompleted(ModeInputEventArgs e)
        {
            DeliverEvents<IModeInputPrepareOperation>(o => o.OnInputCompleted(e));
        }

        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            DeliverEvents<IModeHoverOperation>(o => o.OnHover(e));
        }

        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            DeliverEvents<IModeTapOperation>(o => o.OnTap(e));
        }

        protected override void OnElementDragStarted(ModeInputDragEventArgs e)
        {
            DeliverEvents<IModeDragOperation>(o => o.OnDragStarted(e));
        }

        protected override void OnElementDragDelta(ModeInputDragEventArgs e)
        {
            DeliverEvents<IModeDragOperation>(o => o.OnDragDelta(e));
        }

        protected override void OnElementDragCompleted(ModeInputDragEventArgs e)
        {
            DeliverEvents<IModeDragOperation>(o => o.OnDragCompleted(e));
        }

        protected override void OnElementDragCanceled(ModeInputDragEventArgs e)
        {
            DeliverEvents<IModeDragOperation>(o => o.OnDragCanceled(e));
        }
    }
}
