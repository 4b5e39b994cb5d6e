/*
 * Base for objects that turn input on an attached UIElement into four mode input events: down,
 * move, hover and up. Attach records the event source and an optional container getter, then calls
 * OnAttached so a subclass can hook events. Detach calls OnDetaching before clearing the source,
 * so the override can still unhook from it. Subclasses raise events through the protected Raise
 * methods, while listeners subscribe only through IModeInputSource.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    public abstract class ModeInputSource : IModeInputSource
    {
        protected UIElement EventSource { get; private set; }
        private Func<UIElement> _getContainer;
        /// <summary>
        /// Evaluated on every read. It returns the getter's result if a getter was passed to
        /// Attach, and otherwise the event source, which is null after Detach.
        /// </summary>
        protected UIElement Container => _getContainer != null ? _getContainer() : EventSource;

        public void Attach(UIElement eventSource, Func<UIElement> getContainer = null)
        {
            _getContainer = getContainer;
            EventSource = eventSource;
            OnAttached(eventSource);
        }

        public void Detach()
        {
            OnDetaching();
            EventSource = null;
        }

        protected virtual void OnAttached(UIElement eventSource) { }

        protected virtual void OnDetaching() { }

        event ModeInputEventHandler IModeInputSource.InputDown { add => InputDown += value; remove => InputDown -= value; }
        event ModeInputEventHandler IModeInputSource.InputMove { add => InputMove += value; remove => InputMove -= value; }
        event ModeInputEventHandler IModeInputSource.InputHover { add => InputHover += value; remove => InputHover -= value; }
        event ModeInputEventHandler IModeInputSource.InputUp { add => InputUp += value; remove => InputUp -= value; }

        private event ModeInputEventHandler InputDown, InputMove, InputHover, InputUp;

        protected void RaiseInputDown(ModeInputEventArgs e) => InputDown?.Invoke(this, e);
        protected void RaiseInputMove(ModeInputEventArgs e) => InputMove?.Invoke(this, e);
        protected void RaiseInputHover(ModeInputEventArgs e) => InputHover?.Invoke(this, e);
        protected void RaiseInputUp(ModeInputEventArgs e) => InputUp?.Invoke(this, e);
    }

    public class RemoteModeInputSource : ModeInputSource
    {
    }
}
