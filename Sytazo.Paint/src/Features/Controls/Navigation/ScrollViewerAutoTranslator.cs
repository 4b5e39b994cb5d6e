/*
 * Listens for caret-bounds-changed routed events that reach a ScrollViewer. It converts the caret
 * rectangle into the content's coordinate space and stores it as the pending spot on an
 * AttractiveScrollViewerSpotChangedTranslator. It then asks a DispatcherRequiring to run that
 * translator's OnChanged at Background priority. Start and Stop attach and detach the handler, and
 * the handler does nothing while the viewer's IsAutoTranslator is false.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator;
using Sytazo.Windows.Controls;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Diag = System.Diagnostics;

namespace Sytazo.Paint.Features.Controls.Navigation;

internal class  ScrollViewerAutoTranslator
{
    #region AttractiveSpotTranslator

    [NotNull]
    public event ValueChangedRoutedEventHandler<Rect> AttractiveSpotChangedHandler;

    private AttractiveScrollViewerSpotChangedTranslator _attractiveScrollViewerSpotChangedTranslator;

    public AttractiveScrollViewerSpotChangedTranslator AttractiveScrollViewerSpotChangedTranslator
    {
        get { return this._attractiveScrollViewerSpotChangedTranslator; }
        set { this._attractiveScrollViewerSpotChangedTranslator = value; }
    }

    #endregion


    private ScrollViewer _scrollViewer;

    public ScrollViewer ScrollViewer
    {
        get => _scrollViewer;
        private set => _scrollViewer = value;
    }

    public ScrollViewerAutoTranslator([NotNull] ScrollViewer scrollViewer)
    {
        ScrollViewer = scrollViewer;

        scrollViewer.SetValue(AttractiveSpotTranslator.BoardAutoTranslator.CanIgnoreSpotChangedProperty, true);

        // The viewer itself is passed as the IScrollTranslatorControl, so the translator scrolls
        // this same viewer.
        this.AttractiveScrollViewerSpotChangedTranslator = new AttractiveScrollViewerSpotChangedTranslator(scrollViewer, new ScrollViewerBoundsCalculator());

        // Each caret event overwrites SpotBounds before requiring, so whenever OnChanged finally
        // runs it uses the most recent rectangle.
        this.OnAttractiveSpotChangedDispatcherRequiring = new DispatcherRequiring(() => this.AttractiveScrollViewerSpotChangedTranslator.OnChanged(), DispatcherPriority.Background);

        this.AttractiveSpotChangedHandler = (s, e) =>
        {
            if (scrollViewer.IsAutoTranslator is false)
            {
                return;
            }

            var sc = (UIElement)scrollViewer.Content;
            var rect = e.NewValue;
            if (e.OriginalSource is UIElement sourceElement)
            {
                // The caret rect is in the source element's coordinates; only its top-left corner
                // is mapped into the content, and the size is kept as is.
                var point = sourceElement.TranslatePoint(e.NewValue.TopLeft, sc);
                // 补偿Margin计算，因为Content的Margin值会天然被算入到TranslatePoint计算中，最终算出来是不少Margin值
                if (sc is FrameworkElement fe)
                {
                    point = new Point(point.X + fe.Margin.Left, point.Y + fe.Margin.Top);
                }

                rect = new Rect(point, rect.Size);
            }

            // When the source is not a UIElement, the event's rect is stored unconverted.
            this.AttractiveScrollViewerSpotChangedTranslator.SpotBounds = rect;

            OnAttractiveSpotChangedDispatcherRequiring.Require();
        };
    }

    private DispatcherRequiring OnAttractiveSpotChangedDispatcherRequiring { get; }

    public void Start()
    {
        // Removing first means repeated Start calls, for example from Loaded plus the
        // IsAutoTranslator callback, leave exactly one registration.
        ScrollViewer.RemoveHandler(TextEditor.CaretBoundsChangedEvent, this.AttractiveSpotChangedHandler);
        ScrollViewer.AddHandler(TextEditor.CaretBoundsChangedEvent, this.AttractiveSpotChangedHandler);
    }

    public void Stop()
    {
        ScrollViewer.RemoveHandler(TextEditor.CaretBoundsChangedEvent, this.AttractiveSpotChangedHandler);

    }


   
}
