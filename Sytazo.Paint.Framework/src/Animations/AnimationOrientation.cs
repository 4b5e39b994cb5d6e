namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画方向
    /// </summary>
    public enum AnimationOrientation
    {
        /// <summary>
        /// 对象从右向左满入
        /// </summary>
        RightToLeft,
        /// <summary>
        /// 对象从左至右满入
        /// </summary>
        LeftToRight,
        /// <summary>
        /// 对象从上往下满入
        /// </summary>
        BottomToTop,
        /// <summary>
        /// 对象从下往上满入
        /// </summary>
        TopToBottom,
        /// <summary>
        /// 对象从左上往右下满入
        /// </summary>
        LeftTopToRightBottom,
        /// <summary>
        /// 对象从右上往左下满入
        /// </summary>
        RightTopToLeftBottom,
        /// <summary>
        /// 对象从右下往左上满入
        /// </summary>
        RightBottomToLeftTop,
        /// <summary>
        /// 对象从左下往右上满入
        /// </summary>
        LeftBottomToRightTop,
    }
}
