using System;

namespace Sytazo.Paint.Effects.Animations
{
    public interface ISlideAnimationPlayer
    {
        /// <summary>
        /// 获取当前播放的动画所在的幻灯片
        /// </summary>
        Slide Slide { get; }
        /// <summary>
        /// 获取一个值，该值指示当前播放状态
        /// </summary>
        bool IsPlaying { get; }
        /// <summary>
        /// 准备动画
        /// </summary>
        void PreparePlaying();
        /// <summary>
        /// 停止动画
        /// </summary>
        void StopPlaying();
        /// <summary>
        /// 退出播放
        /// </summary>
        void ExitPlaying();
        /// <summary>
        /// 停止播放声音
        /// </summary>
        void StopPlayingAudio();

        event EventHandler PlayingCompleted;

        /// <summary>
        /// 每次播放的时候都会触发，
        /// </summary>
        event Action<IAnimation> AnimationCompleted;
    }
}
