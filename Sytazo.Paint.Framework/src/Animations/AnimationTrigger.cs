namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画的触发方式
    /// </summary>
    public enum AnimationTrigger
    {
        /// <summary>
        /// 点击触发
        /// </summary>
        Click,
        /// <summary>
        /// 一个动画结束前触发
        /// </summary>
        Before,
        /// <summary>
        /// 一个动画结束后触发
        /// </summary>
        After
    }
}
