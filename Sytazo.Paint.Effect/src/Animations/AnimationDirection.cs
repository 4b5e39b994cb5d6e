namespace Sytazo.Paint.Effect.Animations
{
    /// <summary>
    /// The axis an effect runs along. Unlike AnimationOrientation, it has no start side.
    /// </summary>
    public enum AnimationDirection
    {
        /// <summary>
        /// 水平
        /// </summary>
        Horizontal,

        /// <summary>
        /// 垂直
        /// </summary>
        Vertical
    }
}
