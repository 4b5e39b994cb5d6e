/*
 * Applying the padding finds the scroll viewer now, or defers once to Loaded when none exists yet.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Helper;

/// <summary>
/// Puts a padding on the scroll viewer inside a control (such as a list), now or once the control is loaded.
/// </summary>
public static class ScrollViewerHelper
{
    public static readonly DependencyProperty ScrollViewerPaddingProperty = DependencyProperty.RegisterAttached(
        "ScrollViewerPadding", typeof(Thickness), typeof(ScrollViewerHelper),
        new PropertyMetadata(default(Thickness), OnScrollViewerPaddingChanged));

    public static Thickness GetScrollViewerPadding(DependencyObject element) => (Thickness)element.GetValue(ScrollViewerPaddingProperty);

    public static void SetScrollViewerPadding(DependencyObject element, Thickness value) => element.SetValue(ScrollViewerPaddingProperty, value);

    private static void OnScrollViewerPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element)
        {
            return;
        }

        // Removing first keeps repeated changes from stacking several Loaded handlers.
        element.Loaded -= OnLoaded;
        if (!Apply(element))
        {
            element.Loaded += OnLoaded;
        }
    }

    private static void OnLoaded(object sender, RoutedEventArgs e)
    {
        var element = (FrameworkElement)sender;
        // Unsubscribed at once, so later reloads do not reapply; if no scroll viewer is found now,
        // the padding stays unapplied.
        element.Loaded -= OnLoaded;
        Apply(element);
    }

    private static bool Apply(FrameworkElement element)
    {
        // The element itself counts if it is a scroll viewer; otherwise the nearest descendant one
        // is used.
        var scrollViewer = element as ScrollViewer ?? VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(element);
        if (scrollViewer is null)
        {
            return false;
        }

        // Reads the current value, so the newest padding wins.
        scrollViewer.Padding = GetScrollViewerPadding(element);
        return true;
    }
}
