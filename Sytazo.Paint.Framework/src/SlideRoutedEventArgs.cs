/*
 * Routed event data carrying one slide, with a subclass that also carries the DependencyProperty
 * that changed.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class SlideRoutedEventArgs : RoutedEventArgs
    {
        private Slide slide;

        public Slide Slide
        {
            get => this.slide;
            private set => this.slide = value;
        }

        public SlideRoutedEventArgs(RoutedEvent routedEvent, Slide slide)
            : base(routedEvent)
        {
            this.Slide = slide;
        }

        /// <summary>
        /// Leaves RoutedEvent unset, so it must be assigned before the args are raised, or
        /// RaiseEvent throws.
        /// </summary>
        public SlideRoutedEventArgs(Slide slide)
        {
            this.Slide = slide;
        }
    }

    public class SlideChangeRoutedEventArgs : SlideRoutedEventArgs
    {
        private DependencyProperty property;

        public DependencyProperty Property
        {
            get => this.property;
            private set => this.property = value;
        }

        public SlideChangeRoutedEventArgs(
            RoutedEvent routedEvent,
            Slide slide,
            DependencyProperty property) :
            base(routedEvent, slide)
        {
            this.Property = property;
        }

        /// <summary>
        /// Like the base constructor without an event, this leaves RoutedEvent to be set before
        /// raising.
        /// </summary>
        public SlideChangeRoutedEventArgs(Slide slide, DependencyProperty property) : base(slide)
        {
            this.Property = property;
        }
    }
}
