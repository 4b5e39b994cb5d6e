/*
 * Receives each transform step as routed transform event arguments.
 */
namespace Sytazo.Paint
{
    public interface IAdvancedTransformSensitive
    {
        void TransformDelta(TransformRoutedEventArgs args);
    }
}
