namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画程度，对目标进行几方方向的缩放
    /// </summary>
    public enum AnimationMagnitude
    {
        /// <summary>
        /// 弱
        /// 25平方
        /// </summary>
        Weak,
        /// <summary>
        /// 中
        /// 50平方
        /// </summary>
        Medium,
        /// <summary>
        /// 强
        /// 75平方
        /// </summary>
        Strong
    }
}
