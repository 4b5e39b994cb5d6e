using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 用于控制动画的播放
/// </summary>
public interface ISlideAnimationPlayer
{
    /// <summary>
    /// 播放的目标幻灯片
    /// </summary>
    Slide Slide { get; }

    /// <summary>
    /// 是否正在播放
    /// </summary>
    bool IsPlaying { get; }

    /// <summary>
    /// 准备播放
    /// </summary>
    void PreparePlaying();
    /// <summary>
    /// 停止播放
    /// </summary>
    void StopPlaying();
    /// <summary>
    /// 退出播放
    /// </summary>
    void ExitPlaying();
    /// <summary>
    /// 停止音频的播放。视频会自动暂停
    /// </summary>
    void StopPlayingAudio();
    /// <summary>
    /// 幻灯片播放执行完成时发生
    /// </summary>
    event EventHandler PlayingCompleted;
    /// <summary>
    /// 当动画执行完成时发生。用户主动取执行行都将发生
    /// </summary>
    event Action<IAnimation> AnimationCompleted;
}
