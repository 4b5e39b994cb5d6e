using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 支持自动播放的动画播放器
/// </summary>
public class SlideAnimationAutoPlayer : SlideAnimationPlayer
{
    /// <summary>
    /// Despite the name, true means playback has already exited. InnerExitPlaying sets it to true
    /// and AutoPlay resets it to false, which keeps the exit from running twice.
    /// </summary>
    private bool _isAutoPlay;
    private int _millisecondsToExit;

    /// <summary>
    /// 获取或设置播放完成后退出播放的时间，单位毫秒。
    /// </summary>
    public int MillisecondsToExit
    {
        get => _millisecondsToExit;
        // Zero exits right away; negative values throw.
        set => _millisecondsToExit = value >= 0
                                         ? value
                                         : throw new ArgumentOutOfRangeException(nameof(MillisecondsToExit));
    }

    public SlideAnimationAutoPlayer(Slide slide) : base(slide)
    {
        IsPlayingUnselect = false;
    }

    /// <summary>
    /// 自动播放
    /// </summary>
    public void AutoPlay()
    {
        // Cleared before anything plays so that completion callbacks during this run may still
        // exit.
        _isAutoPlay = false;
        PreparePlaying();
        PlayNext();
    }

    /// <summary>
    /// 退出动画播放模式
    /// </summary>
    /// <overloads>
    /// <summary>
    /// 退出动画播放模式
    /// </summary>
    /// </overloads>
    public override void ExitPlaying()
    {
        InnerExitPlaying();
    }

    /// <inheritdoc />
    protected override bool OnAnimationCompleted(IAnimation animation)
    {
        // When the base handles the completion, the player advances. It exits after the delay only
        // when nothing is left to play.
        if (base.OnAnimationCompleted(animation))
        {
            if (_isAutoPlay || PlayNext())
            {
                return false;
            }

            InnerExitPlaying(MillisecondsToExit);
            return true;
        }

        // An unhandled completion (the step still has animations running) is ignored; after the exit
        // the call below changes nothing.
        if (!_isAutoPlay)
        {
            return true;
        }

        InnerExitPlaying();
        return true;
    }

    /// <summary>
    /// 退出自动播放模式
    /// </summary>
    private void InnerExitPlaying(int millisecondsToWait = 0)
    {
        if (_isAutoPlay)
        {
            return;
        }

        _isAutoPlay = true;
        InternalExitPlaying(millisecondsToWait);
    }
}
