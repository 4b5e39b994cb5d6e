/*
 * Plain event data for slides, carrying either one slide or a sequence of slides. Each form has a
 * variant that also names the DependencyProperty that changed.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class SlideEventArgs : System.EventArgs
    {
        private Slide slide;

        public Slide Slide
        {
            get => this.slide;
            private set => this.slide = value;
        }

        /// <summary>
        /// The slide is stored without a null check.
        /// </summary>
        public SlideEventArgs(Slide slide)
        {
            this.Slide = slide;
        }
    }

    public class SlidesEventArgs : System.EventArgs
    {
        /// <summary>
        /// The sequence is stored as given, not copied, so a lazy sequence is evaluated again each
        /// time Slides is enumerated.
        /// </summary>
        public SlidesEventArgs(IEnumerable<Slide> slideses)
        {
            this.Slides = slideses;
        }

        private IEnumerable<Slide> slides;

        public IEnumerable<Slide> Slides
        {
            get => this.slides;
            private set => this.slides = value;
        }
    }

    public class SlideChangeEventArgs : SlideEventArgs
    {
        private DependencyProperty property;

        public DependencyProperty Property
        {
            get => this.property;
            private set => this.property = value;
        }

        /// <summary>
        /// Property is stored as given, and nothing checks it for null.
        /// </summary>
        public SlideChangeEventArgs(Slide slide, DependencyProperty property)
            : base(slide)
        {
            this.Property = property;
        }
    }

    public class SlidesChangeEventArgs : SlidesEventArgs
    {
        private DependencyProperty property;

        public DependencyProperty Property
        {
            get => this.property;
            private set => this.property = value;
        }

        /// <summary>
        /// As with the base, the slides sequence is kept by reference, and Property is unchecked.
        /// </summary>
        public SlidesChangeEventArgs(IEnumerable<Slide> slides, DependencyProperty property)
            : base(slides)
        {
            this.Property = property;
        }
    }
}
