/*
 * Notified with routed arguments when a transform starts and when it completes.
 */
namespace Sytazo.Paint
{
    public interface ITransformSensitive
    {
        void TransformStarted(TransformRoutedEventArgs args);
        void TransformCompleted(TransformRoutedEventArgs args);
    }
}
