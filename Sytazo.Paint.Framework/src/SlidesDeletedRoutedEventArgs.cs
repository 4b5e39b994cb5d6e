/*
 * Routed event data for deleted slides, together with a slide held in NewCreatedSlide.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class SlidesDeletedRoutedEventArgs : SlidesRoutedEventArgs
    {
        private readonly IList<Slide> deletedSlideList;
        private readonly Slide newCreatedSlide;

        /// <summary>
        /// Internal, so only code in this assembly can create it.
        /// </summary>
        internal SlidesDeletedRoutedEventArgs(
            RoutedEvent routedEvent,
            IList<Slide> deletedSlideList,
            Slide newCreatedSlide)
            : base(routedEvent, deletedSlideList)
        {
            this.newCreatedSlide = newCreatedSlide;

            // DeletedSlideList wraps the caller's list read-only, so it still shows later changes
            // to that list. The base Slides holds the same list without the wrapper.
            this.deletedSlideList = new ReadOnlyCollection<Slide>(deletedSlideList);
        }

        public IList<Slide> DeletedSlideList => this.deletedSlideList;

        public Slide NewCreatedSlide => this.newCreatedSlide;
    }
}
