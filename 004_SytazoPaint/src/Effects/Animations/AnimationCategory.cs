namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 动画类型枚举
    /// </summary>
    public enum AnimationCategory
    {
        /// <summary>
        /// 出场动画
        /// </summary>
        Appearance,
        /// <summary>
        /// 离场动画
        /// </summary>
        Disappearance,
        /// <summary>
        /// 强调动画
        /// </summary>
        Emphasis
    }
}
