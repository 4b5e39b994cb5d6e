/*
 * Handler signature for routed transform events and their arguments.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public delegate void TransformRoutedEventHandler(object sender, TransformRoutedEventArgs e);
}
