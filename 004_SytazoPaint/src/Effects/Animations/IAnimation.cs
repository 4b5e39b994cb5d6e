using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Storage;

namespace Sytazo.Paint.Effects.Animations
{
    public interface IAnimation : ISavable<AnimationSaveInfo>, ISavable, IExtensible<IAnimation>, INotifyPropertyChanged
    {
        /// <summary>
        /// 获取或设置动画对象
        /// </summary>
        UIElement Owner { get; set; }
        /// <summary>
        /// 获取或设置动画的持续时间
        /// </summary>
        TimeSpan Duration { get; set; }
        /// <summary>
        /// 获取或设置加速时间占比（范围[0, 1]）
        /// </summary>
        double AccelerationRatio { get; set; }
        /// <summary>
        /// 获取或设置减速时间占比（范围[0, 1]）
        /// </summary>
        double DecelerationRatio { get; set; }
        /// <summary>
        /// 获取或设置缓动函数
        /// </summary>
        IEasingFunction EasingFunction { get; set; }
        /// <summary>
        /// OnCompleted 完成时触发
        /// </summary>
        event EventHandler Completed;
        /// <summary>
        /// 开始播放
        /// </summary>
        void Begin();
        /// <summary>
        /// 停止播放
        /// </summary>
        void Stop();
        void BeginWithoutAudio();
        TimeSpan BeginTime { get; set; }
        AnimationAudio Audio { get; set; }
    }
}
