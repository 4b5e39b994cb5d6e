/*
 * Routed event args carrying the old and new bounds rectangle of a document outline.
 */
using System.Windows;
using Sytazo.Windows.Controls;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class DocumentOutlineBoundsChangedRoutedEventArgs : ValueChangedRoutedEventArgs<Rect>
    {
        public DocumentOutlineBoundsChangedRoutedEventArgs(RoutedEvent routedEvent, Rect oldValue, Rect newValue) : base(routedEvent, oldValue, newValue)
        {
        }

        public DocumentOutlineBoundsChangedRoutedEventArgs(RoutedEvent routedEvent, Rect oldValue, Rect newValue, object source) : base(routedEvent, oldValue, newValue, source)
        {
        }

        /// <summary>
        /// Casts to the specific handler type so handlers are called directly; any other delegate
        /// type throws InvalidCastException.
        /// </summary>
        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((DocumentOutlineBoundsChangedRoutedEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
