/*
 * Bridges routed events on one UI element to a board service. Register attaches a handler for each
 * board, slide and group event, and each handler rebuilds the routed arguments as plain event
 * arguments and calls the matching Raise method on the service. UnRegister detaches the same
 * handlers. The element and service are fixed at construction and shared by all handlers.
 * AddHandler does not skip duplicates, so calling Register twice forwards each event twice.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    using Sytazo.Paint.Framework.Elements;

    public class BoardEventHelper
    {
        /// <summary>
        /// Neither argument is checked here: a null element fails in Register or UnRegister, and a
        /// null service fails on the first forwarded event.
        /// </summary>
        public BoardEventHelper(UIElement element, BoardService boardService)
        {
            this.element = element;
            this.boardService = boardService;
        }

        /// <summary>
        /// Handlers are added without handledEventsToo, so a routed event already marked handled
        /// before it reaches this element is not forwarded. Handlers receive events raised on this
        /// element or routed through it.
        /// </summary>
        public void Register()
        {
            element.AddHandler(Board.SlidesInsertedEvent, new System.EventHandler<SlidesRoutedEventArgs>(Board_OnSlideInserted));
            element.AddHandler(Board.SlidesDeletingEvent, new System.EventHandler<SlidesRoutedEventArgs>(Board_OnSlideDeleting));
            element.AddHandler(Board.SlidesDeletedEvent, new System.EventHandler<SlidesRoutedEventArgs>(Board_OnSlideDeleted));
            element.AddHandler(Board.CurrentSlideChangedEvent, new RoutedPropertyChangedEventHandler<Slide>(Board_OnCurrentSlideChanged));
            element.AddHandler(Board.CurrentSlideChangingEvent, new RoutedPropertyChangedEventHandler<Slide>(Board_OnCurrentSlideChanging));
            element.AddHandler(Board.UndoRedoEnableChangedEvent, new RoutedEventHandler(Board_OnUndoRedoChanged));
            element.AddHandler(Board.BoardClearingEvent, new RoutedEventHandler(Board_Clearing));
            element.AddHandler(Board.BoardClearedEvent, new RoutedEventHandler(Board_Cleared));
            element.AddHandler(Slide.ElementsAddedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_OnElementsAdded));
            element.AddHandler(Slide.ElementsRemovedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_OnElementsRemoved));
            element.AddHandler(Slide.ElementsChangedEvent, new RoutedElementsChangedEventHandler(Slide_OnElementsChanged));
            element.AddHandler(GroupEvents.GroupingEvent, new ElementGroupChangedRoutedEventHandler(OnElementGrouping));
            element.AddHandler(GroupEvents.GroupedEvent, new ElementGroupChangedRoutedEventHandler(OnElementGrouped));
            element.AddHandler(GroupEvents.UngroupingEvent, new ElementGroupChangedRoutedEventHandler(OnElementUngrouping));
            element.AddHandler(GroupEvents.UngroupedEvent, new ElementGroupChangedRoutedEventHandler(OnElementUngrouped));
            element.AddHandler(Slide.SlideChangedEvent, new System.EventHandler<SlideChangeRoutedEventArgs>(Slide_OnSlideChanged));
            element.AddHandler(Slide.SlideLoadingEvent, new System.EventHandler<SlideRoutedEventArgs>(Slide_SlideLoading));
            element.AddHandler(Slide.SlideLoadedEvent, new System.EventHandler<SlideRoutedEventArgs>(Slide_SlideLoaded));
            element.AddHandler(Slide.SelectionChangedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_SelectionChanged));
            element.AddHandler(Slide.InnerSelectionChangedEvent, new RoutedInnerCollectionChangedEventHandler<object>(Slide_InnerSelectionChanged));
            element.AddHandler(Board.ModeChangedEvent, new RoutedPropertyChangedEventHandler<Mode>(Board_OnModeChanged));
            element.AddHandler(Board.ModeChangingEvent, new RoutedPropertyChangedEventHandler<Mode>(Board_OnModeChanging));
        }
        /// <summary>
        /// Each removal builds a new delegate, which WPF matches to the registered one by target
        /// and method, so this undoes Register. Removing a handler that was never added has no
        /// effect, so calling UnRegister before Register changes nothing.
        /// </summary>
        public void UnRegister()
        {
            element.RemoveHandler(Board.SlidesInsertedEvent, new System.EventHandler<SlidesRoutedEventArgs>(Board_OnSlideInserted));
            element.RemoveHandler(Board.SlidesDeletingEvent, new System.EventHandler<SlidesRoutedEventArgs>(Board_OnSlideDeleting));
            element.RemoveHandler(Board.SlidesDeletedEvent, new System.EventHandler<SlidesRoutedEventArgs>(Board_OnSlideDeleted));
            element.RemoveHandler(Board.CurrentSlideChangedEvent, new RoutedPropertyChangedEventHandler<Slide>(Board_OnCurrentSlideChanged));
            element.RemoveHandler(Board.CurrentSlideChangingEvent, new RoutedPropertyChangedEventHandler<Slide>(Board_OnCurrentSlideChanging));
            element.RemoveHandler(Board.UndoRedoEnableChangedEvent, new RoutedEventHandler(Board_OnUndoRedoChanged));
            element.RemoveHandler(Board.BoardClearingEvent, new RoutedEventHandler(Board_Clearing));
            element.RemoveHandler(Board.BoardClearedEvent, new RoutedEventHandler(Board_Cleared));
            element.RemoveHandler(Slide.ElementsAddedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_OnElementsAdded));
            element.RemoveHandler(Slide.ElementsRemovedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_OnElementsRemoved));
            element.RemoveHandler(Slide.ElementsChangedEvent, new RoutedElementsChangedEventHandler(Slide_OnElementsChanged));
            element.RemoveHandler(GroupEvents.GroupingEvent, new ElementGroupChangedRoutedEventHandler(OnElementGrouping));
            element.RemoveHandler(GroupEvents.GroupedEvent, new ElementGroupChangedRoutedEventHandler(OnElementGrouped));
            element.RemoveHandler(GroupEvents.UngroupingEvent, new ElementGroupChangedRoutedEventHandler(OnElementUngrouping));
            element.RemoveHandler(GroupEvents.UngroupedEvent, new ElementGroupChangedRoutedEventHandler(OnElementUngrouped));
            element.RemoveHandler(Slide.SlideChangedEvent, new System.EventHandler<SlideChangeRoutedEventArgs>(Slide_OnSlideChanged));
            element.RemoveHandler(Slide.SlideLoadingEvent, new System.EventHandler<SlideRoutedEventArgs>(Slide_SlideLoading));
            element.RemoveHandler(Slide.SlideLoadedEvent, new System.EventHandler<SlideRoutedEventArgs>(Slide_SlideLoaded));
            element.RemoveHandler(Slide.SelectionChangedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_SelectionChanged));
            element.RemoveHandler(Slide.InnerSelectionChangedEvent, new RoutedInnerCollectionChangedEventHandler<object>(Slide_InnerSelectionChanged));
            element.RemoveHandler(Board.ModeChangedEvent, new RoutedPropertyChangedEventHandler<Mode>(Board_OnModeChanged));
            element.RemoveHandler(Board.ModeChangingEvent, new RoutedPropertyChangedEventHandler<Mode>(Board_OnModeChanging));
        }
        
        
        /// <summary>
        /// Slide insertion and deletion notices carry only the affected slides across to the
        /// service.
        /// </summary>
        private void Board_OnSlideInserted(object sender, SlidesRoutedEventArgs e)
        {
            boardService.RaiseSlidesInserted(new SlidesEventArgs(e.Slides));
        }

        private void Board_OnSlideDeleting(object sender, SlidesRoutedEventArgs e)
        {
            boardService.RaiseSlidesDeleting(new SlidesEventArgs(e.Slides));
        }

        private void Board_OnSlideDeleted(object sender, SlidesRoutedEventArgs e)
        {
            boardService.RaiseSlidesDeleted(new SlidesEventArgs(e.Slides));
        }

        /// <summary>
        /// The old and new slides from the routed property change are passed on in that order, both
        /// for the changing notice and for the changed notice.
        /// </summary>
        private void Board_OnCurrentSlideChanging(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            boardService.RaiseCurrentSlideChanging(new CurrentSlideChangeEventArgs(e.OldValue, e.NewValue));
        }

        private void Board_OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            boardService.RaiseCurrentSlideChanged(new CurrentSlideChangeEventArgs(e.OldValue, e.NewValue));
        }

        /// <summary>
        /// The routed arguments carry nothing the service is given, so this notice is raised
        /// without arguments.
        /// </summary>
        private void Board_OnUndoRedoChanged(object sender, RoutedEventArgs e)
        {
            boardService.RaiseUndoRedoEnableChanged();
        }

        /// <summary>
        /// Clearing hands the routed arguments on unchanged.
        /// </summary>
        private void Board_Clearing(object sender, RoutedEventArgs e)
        {
            boardService.RaiseBoardClearing(e);
        }

        /// <summary>
        /// Cleared sends EventArgs.Empty instead of the routed arguments it received.
        /// </summary>
        private void Board_Cleared(object sender, RoutedEventArgs e)
        {
            boardService.RaiseBoardCleared(System.EventArgs.Empty);
        }

        /// <summary>
        /// OriginalSource must be a Slide; any other source throws InvalidCastException here. The
        /// same cast is used for removed, changed and selection events.
        /// </summary>
        private void Slide_OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            boardService.RaiseElementsAdded(new ElementsEventArgs(e.Items, (Slide)e.OriginalSource));
        }

        /// <summary>
        /// Removed elements are reported together with the slide taken from OriginalSource.
        /// </summary>
        private void Slide_OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            boardService.RaiseElementsRemoved(new ElementsEventArgs(e.Items, (Slide)e.OriginalSource));
        }

        /// <summary>
        /// IsFinalState is copied along with the items and the slide.
        /// </summary>
        private void Slide_OnElementsChanged(object sender, RoutedElementsChangedEventArgs e)
        {
            boardService.RaiseElementsChanged(new ElementsChangedEventArgs(e.Items, (Slide)e.OriginalSource, e.IsFinalState));
        }

        /// <summary>
        /// Grouping arguments are converted by ElementGroupChangedEventArgs.FromRoutedEventArgs
        /// rather than built field by field here.
        /// </summary>
        private void OnElementGrouping(object sender, ElementGroupChangedRoutedEventArgs e)
        {
            boardService.RaiseElementGrouping(ElementGroupChangedEventArgs.FromRoutedEventArgs(e));
        }

        private void OnElementGrouped(object sender, ElementGroupChangedRoutedEventArgs e)
        {
            boardService.RaiseElementGrouped(ElementGroupChangedEventArgs.FromRoutedEventArgs(e));
        }

        /// <summary>
        /// Ungrouping and ungrouped use the same conversion as grouping.
        /// </summary>
        private void OnElementUngrouping(object sender, ElementGroupChangedRoutedEventArgs e)
        {
            boardService.RaiseElementUngrouping(ElementGroupChangedEventArgs.FromRoutedEventArgs(e));
        }

        private void OnElementUngrouped(object sender, ElementGroupChangedRoutedEventArgs e)
        {
            boardService.RaiseElementUngrouped(ElementGroupChangedEventArgs.FromRoutedEventArgs(e));
        }
        /// <summary>
        /// The slide and the changed property are passed on together.
        /// </summary>
        private void Slide_OnSlideChanged(object sender, SlideChangeRoutedEventArgs e)
        {
            boardService.RaiseSlideChanged(new SlideChangeEventArgs(e.Slide, e.Property));
        }

        /// <summary>
        /// Loading and loaded each wrap only the slide.
        /// </summary>
        private void Slide_SlideLoading(object sender, SlideRoutedEventArgs e)
        {
            boardService.RaiseSlideLoading(new SlideEventArgs(e.Slide));
        }

        private void Slide_SlideLoaded(object sender, SlideRoutedEventArgs e)
        {
            boardService.RaiseSlideLoaded(new SlideEventArgs(e.Slide));
        }

        /// <summary>
        /// Selection changes reuse ElementsEventArgs, the same type sent for added and removed
        /// elements.
        /// </summary>
        private void Slide_SelectionChanged(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            boardService.RaiseSelectionChanged(new ElementsEventArgs(e.Items, (Slide)e.OriginalSource));
        }

        /// <summary>
        /// Root, parent and items are passed in that order, and no cast is made on the source.
        /// </summary>
        private void Slide_InnerSelectionChanged(object sender, RoutedInnerCollectionChangedEventArgs<object> e)
        {
            boardService.RaiseInnerSelectionChanged(new ElementInnerSelectionChangedEventArgs(e.Root, e.Parent, e.Items));
        }

        /// <summary>
        /// Mode changes, like slide changes, keep the old value first and the new value second.
        /// </summary>
        private void Board_OnModeChanged(object sender, RoutedPropertyChangedEventArgs<Mode> e)
        {
            boardService.RaiseBoardModeChanged(new ModeChangeEventArgs(e.OldValue, e.NewValue));
        }

        /// <summary>
        /// Changing forwards with the same old-then-new order as changed.
        /// </summary>
        private void Board_OnModeChanging(object sender, RoutedPropertyChangedEventArgs<Mode> e)
        {
            boardService.RaiseBoardModeChanging(new ModeChangeEventArgs(e.OldValue, e.NewValue));
        }
        
        /// <summary>
        /// Target of every AddHandler and RemoveHandler call; UnRegister finds the handlers only on
        /// this same element.
        /// </summary>
        private readonly UIElement element;
        /// <summary>
        /// Receives every forwarded notice.
        /// </summary>
        private readonly BoardService boardService;
    }
}
