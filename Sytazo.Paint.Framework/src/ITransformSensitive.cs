/*
 * Receives two notifications that bracket a transform, one at its start and one at its completion,
 * each carrying TransformRoutedEventArgs.
 */
namespace Sytazo.Paint.Framework
{
    public interface ITransformSensitive
    {
        /// <summary>
        /// 由ElementTransformCoordinator调用
        /// </summary>
        void TransformStarted(TransformRoutedEventArgs args);

        /// <summary>
        /// 由ElementTransformCoordinator调用
        /// </summary>
        void TransformCompleted(TransformRoutedEventArgs args);
    }
}
