/*
 * Receives transform deltas, as routed event arguments, for elements that react to advanced
 * transforms.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface IAdvancedTransformSensitive
    {
        void TransformDelta(TransformRoutedEventArgs args);
    }
}
