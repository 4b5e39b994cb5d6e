using System.Windows;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// Tells whether a row of items was cut because it does not fit, and how many items at its start are hidden.
/// </summary>
public class EnoughSpaceChangedEventArgs : RoutedEventArgs
{
    public EnoughSpaceChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
    {
    }

    public bool IsCutted { get; set; }

    public int CuttedCount { get; set; }
}
