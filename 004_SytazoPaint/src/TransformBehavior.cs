/*
 * The kind of transform in progress: none, translate, rotate, one of eight scale handles,
 * manipulate, secondary, manual, or changing the rotation origin.
 */
namespace Sytazo.Paint
{
    public enum TransformBehavior
    {
        None,
        Translate,
        Rotate,
        ScaleLeftCenter,
        ScaleTopLeft,
        ScaleTopCenter,
        ScaleTopRight,
        ScaleRightCenter,
        ScaleBottomRight,
        ScaleBottomCenter,
        ScaleBottomLeft,
        Manipulate,
        Secondary,
        Manual,
        ChangeRotateOrigin
    }
}
