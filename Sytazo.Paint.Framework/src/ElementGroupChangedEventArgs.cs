/*
 * Declares handler signatures for element group changes, one plain and one routed.
 */
namespace Sytazo.Paint.Framework
{
    public delegate void ElementGroupChangedEventHandler(object sender, ElementGroupChangedEventArgs e);

    public delegate void ElementGroupChangedRoutedEventHandler(object sender, ElementGroupChangedRoutedEventArgs e);
}
