namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画效果的方向
    /// </summary>
    public enum AnimationEffect
    {
        /// <summary>
        /// 进入，收缩
        /// </summary>
        In,
        /// <summary>
        /// 退出，扩展
        /// </summary>
        Out,
    }
}
