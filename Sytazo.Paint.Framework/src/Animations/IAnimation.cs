using Sytazo.Storage;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// Animation bound to an owner element; it can be saved, extended and observed through property
    /// change notifications.
    /// </summary>
    public interface IAnimation : ISavable<AnimationSaveInfo>, IExtensible<IAnimation>, INotifyPropertyChanged
    {
        /// <summary>
        /// Element the animation plays on; Begin acts on this owner.
        /// </summary>
        UIElement Owner { get; set; }
        /// <summary>
        /// 动画的持续时间
        /// </summary>
        TimeSpan Duration { get; set; }

        /// <summary>
        /// 动画的加速比率
        /// </summary>
        double AccelerationRatio { get; set; }

        /// <summary>
        /// Fraction of the duration spent slowing down, paired with AccelerationRatio.
        /// </summary>
        double DecelerationRatio { get; set; }

        /// <summary>
        /// Easing curve applied to the animation's progress.
        /// </summary>
        IEasingFunction EasingFunction { get; set; }

        /// <summary>
        /// Raised when playback finishes, which the After trigger relies on.
        /// </summary>
        event EventHandler Completed;

        /// <summary>
        /// 对Owner开始动画
        /// </summary>
        void Begin();

        /// <summary>
        /// 停止动画的操作
        /// </summary>
        void Stop();

        /// <summary>
        /// Starts like Begin but does not play the Audio clip.
        /// </summary>
        void BeginWithoutAudio();

        /// <summary>
        /// 等一定的时间
        /// </summary>
        TimeSpan BeginTime { get; set; }

        /// <summary>
        /// 播放声音
        /// </summary>
        IAnimationAudio Audio { get; set; }

        /// <summary>
        /// 隐藏操作的时候是否设置隐藏
        /// </summary>
        bool IsHideOwnerInBeginTime { get; set; }

        /// <summary>
        /// 重复的播放情况，double类型
        /// 1x, 2.5x, x3, ...
        /// </summary>
        double RepeatBehavior { get; set; }
    }
}
