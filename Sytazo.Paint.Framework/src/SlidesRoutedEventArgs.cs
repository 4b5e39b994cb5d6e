/*
 * Routed event data carrying a sequence of slides, kept by reference without copying.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class SlidesRoutedEventArgs : RoutedEventArgs
    {
        public SlidesRoutedEventArgs(RoutedEvent routedEvent, System.Collections.Generic.IEnumerable<Slide> slides) : base(routedEvent)
        {
            this.Slides = slides;
        }

        /// <summary>
        /// Leaves RoutedEvent unset, so it has to be assigned before the args are raised.
        /// </summary>
        public SlidesRoutedEventArgs(System.Collections.Generic.IEnumerable<Slide> slides)
        {
            this.Slides = slides;
        }

        private System.Collections.Generic.IEnumerable<Slide> slides;

        public System.Collections.Generic.IEnumerable<Slide> Slides
        {
            get => this.slides;
            private set => this.slides = value;
        }
    }
}
