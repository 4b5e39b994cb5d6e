namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画方向
    /// </summary>
    public enum AnimationDirection
    {
        /// <summary>
        /// 水平方向
        /// </summary>
        Horizontal,
        /// <summary>
        /// 垂直方向
        /// </summary>
        Vertical
    }
}
