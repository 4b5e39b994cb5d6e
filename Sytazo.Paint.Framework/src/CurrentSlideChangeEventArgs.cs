/*
 * Carries the old and new current slide when it changes, both as plain event data and as routed
 * event data bound to Board.CurrentSlideChangedEvent.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class CurrentSlideChangeEventArgs : ValueChangeEventArgs<Slide>
    {
        public CurrentSlideChangeEventArgs(Slide oldValue, Slide newValue) : base(oldValue, newValue)
        {
        }
    }

    public class CurrentSlideChangeRoutedEventArgs : Sytazo.Windows.Controls.ValueChangedRoutedEventArgs<Slide>
    {
        /// <summary>
        /// The routed event is fixed here, so callers pass only the two slides.
        /// </summary>
        public CurrentSlideChangeRoutedEventArgs(Slide oldValue, Slide newValue) : base(
            Board.CurrentSlideChangedEvent, oldValue, newValue)
        {
        }
    }
}
