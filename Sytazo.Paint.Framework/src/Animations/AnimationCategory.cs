namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画种类
    /// </summary>
    public enum AnimationCategory
    {
        /// <summary>
        /// 出现效果在前
        /// </summary>
        Appearance,
        /// <summary>
        /// 消失设计
        /// </summary>
        Disappearance,
        /// <summary>
        /// 强调动画
        /// </summary>
        Emphasis
    }
}
