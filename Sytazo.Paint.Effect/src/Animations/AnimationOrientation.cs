namespace Sytazo.Paint.Effect.Animations
{
    /// <summary>
    /// Values are numbered by declaration order, so inserting or reordering members changes the
    /// number behind any stored or compared value.
    /// </summary>
    public enum AnimationOrientation
    {
        /// <summary>
        /// 自左向右
        /// </summary>
        LeftToRight,

        /// <summary>
        /// 自右向左
        /// </summary>
        RightToLeft,

        /// <summary>
        /// 自上向下
        /// </summary>
        TopToBottom,

        /// <summary>
        /// 自下向上
        /// </summary>
        BottomToTop,

        /// <summary>
        /// 自左上向右下
        /// </summary>
        LeftTopToRightBottom,

        /// <summary>
        /// 自右上向左下
        /// </summary>
        RightTopToLeftBottom,

        /// <summary>
        /// 自右下向左上
        /// </summary>
        RightBottomToLeftTop,

        /// <summary>
        /// 自左下向右上
        /// </summary>
        LeftBottomToRightTop
    }
}
