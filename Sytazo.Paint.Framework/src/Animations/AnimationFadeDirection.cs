namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 淡入淡出方向
    /// </summary>
    public enum AnimationFadeDirection
    {
        /// <summary>
        /// 外扩方向
        /// </summary>
        OutwardDirection,
        /// <summary>
        /// 内缩方向
        /// </summary>
        InwardDirection
    }
}
