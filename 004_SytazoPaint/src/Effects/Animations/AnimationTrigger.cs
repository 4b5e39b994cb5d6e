namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 动画触发模式
    /// </summary>
    public enum AnimationTrigger
    {
        /// <summary>
        /// 单击
        /// </summary>
        Click,
        /// <summary>
        /// 与之前一起
        /// </summary>
        Before,
        /// <summary>
        /// 在之后
        /// </summary>
        After
    }
}
