/*
 * Routed event data for a change to an element. It holds the element's saved state before and
 * after the change, plus an optional tag, and is bound to ElementChangedEvent when built.
 */
using System.Windows;
using System.Windows.Ink;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint
{
    public class ElementChangeEventArgs : ElementRoutedEventArgs
    {
        public SaveInfo OldData { get; set; }

        public SaveInfo NewData { get; set; }

        public string Tag { get; set; }

        public ElementChangeEventArgs(SaveInfo oldData, SaveInfo newData, string tag = null)
        {
            RoutedEvent = ElementEvent.ElementChangedEvent;
            OldData = oldData;
            NewData = newData;
            Tag = tag;
        }

        /// <summary>
        /// Handlers for this event must be EventHandler&lt;ElementChangeEventArgs&gt;. Any other
        /// delegate type fails the cast with InvalidCastException.
        /// </summary>
        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((System.EventHandler<ElementChangeEventArgs>)genericHandler)(genericTarget, this);
        }
    }
}
