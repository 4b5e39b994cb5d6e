/*
 * Routed-event form of the lock-change data, holding the same slide, element and bool change
 * arguments so they can travel through the WPF element tree.
 */
using System.Windows;

namespace Sytazo.Paint.Framework.ElementLockedActions
{
    public class ElementIsLockedChangedRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The slide is passed to RoutedEventArgs as the source, so handlers see the slide, not the
        /// element, as the origin; routedEvent selects which routed event this argument belongs to.
        /// </summary>
        public ElementIsLockedChangedRoutedEventArgs(RoutedEvent routedEvent,
                                                     Slide slide,
                                                     Element element,
                                                     ValueChangeEventArgs<bool> isLockedArgs) : base(routedEvent, slide)
        {
            RoutedEvent = routedEvent;
            _slide = slide;
            _element = element;
            _isLockedArgs = isLockedArgs;
        }

        public Element Element => _element;
        public Slide Slide => _slide;
        public ValueChangeEventArgs<bool> IsLockedArgs => _isLockedArgs;

        private readonly Element _element;

        private readonly Slide _slide;

        private readonly ValueChangeEventArgs<bool> _isLockedArgs;
    }
}
