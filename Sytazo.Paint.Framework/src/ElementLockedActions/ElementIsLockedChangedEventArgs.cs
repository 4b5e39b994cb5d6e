/*
 * Carries the slide, the element and the bool change arguments for an element whose lock state
 * changed, as plain EventArgs, so code outside WPF event routing can receive the same data.
 */
using System;

namespace Sytazo.Paint.Framework.ElementLockedActions
{
    public class ElementIsLockedChangedEventArgs : EventArgs
    {
        public ElementIsLockedChangedEventArgs(Slide slide,
                                               Element element,
                                               ValueChangeEventArgs<bool> isLockedArgs)
        {
            _slide = slide;
            _element = element;
            _isLockedArgs = isLockedArgs;
        }


        public Element Element => _element;
        public Slide Slide => _slide;
        public ValueChangeEventArgs<bool> IsLockedArgs => _isLockedArgs;


        /// <summary>
        /// Copies the three references out of the routed form; the ValueChangeEventArgs instance is
        /// shared between both objects, not cloned.
        /// </summary>
        public static ElementIsLockedChangedEventArgs FromRoutedEventArgs(ElementIsLockedChangedRoutedEventArgs e) => new ElementIsLockedChangedEventArgs(e.Slide, e.Element, e.IsLockedArgs);

        private readonly Element _element;

        private readonly Slide _slide;

        private readonly ValueChangeEventArgs<bool> _isLockedArgs;
    }
}
