using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// Lays the folders of a path out in a row. When they do not all fit, the last ones are kept and the
/// first ones are hidden; <see cref="EllipsisChanged"/> then tells how many are hidden, so the path can
/// offer them behind an ellipsis.
/// </summary>
public class BreadCrumbPanel : Panel
{
    public static readonly RoutedEvent EllipsisChangedEvent = EventManager.RegisterRoutedEvent(
        nameof(EllipsisChanged), RoutingStrategy.Bubble, typeof(EventHandler<EnoughSpaceChangedEventArgs>), typeof(BreadCrumbPanel));

    private int _cuttedCount;

    public event EventHandler<EnoughSpaceChangedEventArgs> EllipsisChanged
    {
        add => AddHandler(EllipsisChangedEvent, value);
        remove => RemoveHandler(EllipsisChangedEvent, value);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double width = 0, height = 0;
        foreach (UIElement child in InternalChildren)
        {
            child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
            width += child.DesiredSize.Width;
            height = Math.Max(height, child.DesiredSize.Height);
        }

        return new Size(Math.Min(width, availableSize.Width), height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // From the last folder back, keep those that fit; the ones before them get no room.
        var children = InternalChildren.Cast<UIElement>().ToList();
        var left = finalSize.Width;
        var firstShown = children.Count;
        while (firstShown > 0 && children[firstShown - 1].DesiredSize.Width <= left)
        {
            firstShown--;
            left -= children[firstShown].DesiredSize.Width;
        }

        double x = 0;
        for (var i = 0; i < children.Count; i++)
        {
            var width = i < firstShown ? 0 : children[i].DesiredSize.Width;
            children[i].Arrange(new Rect(x, 0, width, finalSize.Height));
            x += width;
        }

        if (firstShown != _cuttedCount)
        {
            _cuttedCount = firstShown;
            // Raised after layout, as the handlers change the layout around the panel.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => RaiseEvent(
                new EnoughSpaceChangedEventArgs(EllipsisChangedEvent, this) { IsCutted = firstShown > 0, CuttedCount = firstShown })));
        }

        return finalSize;
    }
}
