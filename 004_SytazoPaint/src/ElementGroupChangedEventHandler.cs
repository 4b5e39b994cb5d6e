/*
 * Handler signatures for group-change events, one taking plain arguments and one taking routed
 * arguments.
 */
namespace Sytazo.Paint
{
    public delegate void ElementGroupChangedEventHandler(object sender, ElementGroupChangedEventArgs e);
    public delegate void ElementGroupChangedRoutedEventHandler(object sender, ElementGroupChangedRoutedEventArgs e);
}
