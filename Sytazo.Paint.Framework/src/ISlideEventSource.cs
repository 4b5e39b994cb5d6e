/*
 * Slide lifecycle events. Current-slide change, insertion, deletion, loading and board clearing
 * each come as a pair whose two halves share one argument type. SlideChanged stands alone with its
 * own SlideChangeEventArgs, and the clearing pair carries only plain EventArgs.
 */
using System;

namespace Sytazo.Paint.Framework
{
    public interface ISlideEventSource
    {
        event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanging;
        event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanged;
        event EventHandler<SlidesEventArgs> SlidesInserting;
        event EventHandler<SlidesEventArgs> SlidesInserted;
        event EventHandler<SlidesEventArgs> SlidesDeleting;
        event EventHandler<SlidesEventArgs> SlidesDeleted;
        event EventHandler<SlideChangeEventArgs> SlideChanged;
        event EventHandler<SlideEventArgs> SlideLoading;
        event EventHandler<SlideEventArgs> SlideLoaded;
        event EventHandler<EventArgs> BoardClearing;
        event EventHandler<EventArgs> BoardCleared;
    }
}
