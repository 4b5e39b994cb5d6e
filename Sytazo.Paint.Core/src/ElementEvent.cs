/*
 * Registers the bubbling ElementChanged routed event and offers extension methods that raise it
 * from an element, optionally building the args from old and new save data.
 */
using System;
using System.Windows;
using Sytazo.Windows.Storage;
            

namespace Sytazo.Paint
{
    public static class ElementEvent
    {
        public static readonly RoutedEvent ElementChangedEvent =
                    EventManager.RegisterRoutedEvent("ElementChanged", RoutingStrategy.Bubble, typeof(EventHandler<ElementChangeEventArgs>), typeof(ElementEvent));

        /// <summary>
        /// The element must also be a UIElement, or the cast throws.
        /// </summary>
        public static void RaiseElementChanged(this IElement originalSource, ElementChangeEventArgs e)
        {
            ((UIElement)originalSource).RaiseEvent(e);
        }

        public static void RaiseElementChanged(this IElement originalSource, SaveInfo oldData, SaveInfo newData)
        {
            var e = new ElementChangeEventArgs(oldData, newData, null);
            originalSource.RaiseElementChanged(e);
        }
    }
}
