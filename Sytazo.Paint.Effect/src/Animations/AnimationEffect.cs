namespace Sytazo.Paint.Effect.Animations
{
    /// <summary>
    /// Whether an effect brings an element into view or removes it.
    /// </summary>
    public enum AnimationEffect
    {
        /// <summary>
        /// 效果的产生
        /// </summary>
        In,

        /// <summary>
        /// 效果的消失
        /// </summary>
        Out
    }
}
