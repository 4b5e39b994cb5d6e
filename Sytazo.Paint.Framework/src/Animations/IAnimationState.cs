namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 元素动画状态
    /// </summary>
    public interface IAnimationState
    {
        /// <summary>
        /// 小离开幻灯片，将元素恢复到播放动画之前的状态
        /// </summary>
        void BackToPreparingState();
        /// <summary>
        /// 将元素置为动画播放之后的状态
        /// </summary>
        void GoToPlayedState();
    }
}
