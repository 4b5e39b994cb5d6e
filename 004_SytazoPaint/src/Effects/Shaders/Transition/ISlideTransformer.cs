using System;
using Sytazo.Paint.Effects.Shaders.Transition;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    public interface ISlideTransformer
    {
        /// <summary>
        /// 获取或设置旧页
        /// </summary>
        Slide OldSlide { get; set; }
        /// <summary>
        /// 获取或设置新页
        /// </summary>
        Slide NewSlide { get; set; }
        /// <summary>
        /// 开始动画
        /// </summary>
        /// <param name="delay">延时</param>
        /// <param name="duration">持续时间</param>
        /// <returns>如果不需要播放返回 false</returns>
        bool StartTransform(int delay, int duration);
        /// <summary>
        /// 停止动画
        /// </summary>
        void StopTransform();
        /// <summary>
        /// 在动画完成时触发
        /// </summary>
        event EventHandler Completed;
    }
}
