/*
 * Declares slide lifecycle events, most of them in before and after pairs. Changing the current
 * slide, inserting, deleting and clearing the board each raise an -ing and an -ed event. Board
 * clearing uses plain EventArgs, and SlideChanged is the only unpaired event.
 */
using System;

namespace Sytazo.Paint
{
    public interface ISlideEventSource
    {
        event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanging;
        event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanged;
        event EventHandler<SlideEventArgs> SlideInserting;
        event EventHandler<SlideEventArgs> SlideInserted;
        event EventHandler<SlideEventArgs> SlideDeleting;
        event EventHandler<SlideEventArgs> SlideDeleted;
        event EventHandler<SlideChangeEventArgs> SlideChanged;
        event EventHandler<EventArgs> BoardClearing;
        event EventHandler<EventArgs> BoardCleared;
    }
}
