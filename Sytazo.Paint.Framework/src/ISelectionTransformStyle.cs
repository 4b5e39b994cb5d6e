namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A selection box that shows its own style while the selection is transformed; a box without
    /// it is hidden during the transform.
    /// </summary>
    public interface ISelectionTransformStyle
    {
        void TransformStarted(TransformRoutedEventArgs args);

        void TransformDelta(TransformRoutedEventArgs args);

        void TransformCompleted(TransformRoutedEventArgs args);
    }
}
