/*
 * Base for every animation here. It holds the timing settings (begin time, duration, acceleration
 * and deceleration ratios), an optional audio clip and an owner element. The setters of Owner,
 * BeginTime, Duration, both ratios and Audio raise PropertyChanged only when the value actually
 * changes. Derived classes supply Begin, BeginWithoutAudio and Stop, and call OnCompleted when
 * playback ends. They extend persistence through GetSaveInfoData and SetSaveInfoData, which
 * GetSaveInfo and SetSaveInfo wrap around the shared fields. Setters clamp bad input instead of
 * throwing, so a value read back can differ from the value written.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using TimeSpan = System.TimeSpan;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个动画
    /// </summary>
    public abstract class Animation : DependencyObject, IAnimation, ISavable<AnimationSaveInfo>, ISavable, IExtensible<IAnimation>, INotifyPropertyChanged
    {
        #region 所属对象

        /// <summary>
        /// 获取或设置所属对象
        /// </summary>
        public UIElement Owner
        {
            get => _owner;
            set
            {
                // Reference comparison: assigning the same element again raises no
                // PropertyChanged.
                if (_owner == value) return;
                _owner = value;
                OnPropertyChanged(nameof(Owner));
            }
        }
        private UIElement _owner;

        #endregion
        
        #region 开始时间

        /// <summary>
        /// 获取或设置开始时间
        /// </summary>
        public TimeSpan BeginTime
        {
            get => _beginTime;
            set
            {
                if (_beginTime == value) return;
                _beginTime = value;
                OnPropertyChanged(nameof(BeginTime));
            }
        }
        private TimeSpan _beginTime;

        #endregion
        
        #region 持续时间

        /// <summary>
        /// 获取或设置持续时间
        /// </summary>
        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                // Zero or negative durations become 1 ms, so Duration is always positive; e.g.
                // -200 ms or a saved 0 is stored as 1 ms.
                if (value <= TimeSpan.Zero) value = _minimumDuration;
                if (_duration == value) return;
                _duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }
        private TimeSpan _duration;

        #endregion

        #region 加速比例

        /// <summary>
        /// 获取或设置加速比例
        /// </summary>
        public double AccelerationRatio
        {
            get => _accelerationRatio;
            set
            {
                // Input outside [0, 1] falls back to the default of 0 rather than throwing.
                if (value < 0 || value > 1) value = _defaultAccelerationRatio;
                // Keeps AccelerationRatio + DecelerationRatio at most 1 by shrinking the other
                // ratio, and this runs before the equality check. Example: with acceleration 0 and
                // deceleration 0.6, setting 0.7 first sets DecelerationRatio to 0.3. Its setter
                // sees 0.3 + 0 and accepts it, and then 0.7 is stored.
                if (value + DecelerationRatio > 1) DecelerationRatio = 1 - value;
                // Uses a tolerance of double.Epsilon, which is effectively exact equality; an
                // unchanged value raises no event.
                if (Math.Abs(_accelerationRatio - value) < double.Epsilon) return;
                _accelerationRatio = value;
                OnPropertyChanged(nameof(AccelerationRatio));
            }
        }
        private double _accelerationRatio;

        #endregion

        #region 减速比例

        /// <summary>
        /// 获取或设置减速比例
        /// </summary>
        public double DecelerationRatio
        {
            get => _decelerationRatio;
            set
            {
                // Mirror of AccelerationRatio: invalid values become 0 and an overflowing sum
                // lowers AccelerationRatio. E.g. with acceleration 0.5, setting deceleration 0.8
                // leaves acceleration at 0.2.
                if (value < 0 || value > 1) value = _defaultDecelerationRatio;
                if (value + AccelerationRatio > 1) AccelerationRatio = 1 - value;
                if (Math.Abs(_decelerationRatio - value) < double.Epsilon) return;
                _decelerationRatio = value;
                OnPropertyChanged(nameof(DecelerationRatio));
            }
        }
        private double _decelerationRatio;

        #endregion

        #region 缓动函数

        /// <summary>
        /// 获取或设置缓动函数
        /// </summary>
        public IEasingFunction EasingFunction { get; set; }

        #endregion

        #region 音频

        /// <summary>
        /// 获取或设置音频
        /// </summary>
        public AnimationAudio Audio
        {
            get => _audio;
            set
            {
                if (_audio == value) return;
                _audio = value;
                OnPropertyChanged(nameof(Audio));
            }
        }
        private AnimationAudio _audio;

        #endregion

        #region 完成时

        /// <summary>
        /// 动画播放完成时引发
        /// </summary>
        public event EventHandler Completed;

        #endregion

        #region 属性改变时

        /// <summary>
        /// 当动画的属性发生改变时引发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        
        #region 开始

        /// <summary>
        /// 开始播放动画
        /// </summary>
        public abstract void Begin();

        #endregion

        #region 开始(无音频)

        /// <summary>
        /// 开始播放动画(无音频)
        /// </summary>
        public abstract void BeginWithoutAudio();

        #endregion

        #region 停止动画

        /// <summary>
        /// 停止动画
        /// </summary>
        public abstract void Stop();

        #endregion

        #region Animation()

        /// <summary>
        /// 初始化类<see cref="Animation"/>的新实例。
        /// </summary>
        protected Animation()
        {
            // These calls go through the setters, so the defaults (500 ms and ratios of 0) pass
            // the same clamping. The readonly default fields are already initialised, because
            // field initializers run before this body. Handlers that derived constructors
            // subscribe later do not see these changes.
            this.Duration = this._defaultDuration;
            this.AccelerationRatio = _defaultAccelerationRatio;
            this.DecelerationRatio = _defaultDecelerationRatio;
            // Extensions is get-only, so this is its single assignment; the collection receives
            // this animation.
            this.Extensions = new ExtensionCollection<IAnimation>(this);
        }

        #endregion

        #region Animation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="Animation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        protected Animation(UIElement owner) : this()
        {
            // Chains to the parameterless constructor first, so the timing defaults are in place
            // before Owner is set.
            this.Owner = owner;
        }

        #endregion

        #region 将当前设置输出为存储信息

        /// <summary>
        /// 将当前设置输出为存储信息
        /// </summary>
        /// <returns>存储信息</returns>
        public AnimationSaveInfo GetSaveInfo()
        {
            // Template step: the derived class creates and fills its save info first, and the
            // shared fields below are written on top. Any Duration or ratios a derived class puts
            // there are overwritten.
            var saveInfo = this.GetSaveInfoData();

            // Audio is saved only when it has a source; otherwise AnimationAudio stays as
            // GetSaveInfoData left it.
            if(this.Audio?.Source != null)
            {
                saveInfo.AnimationAudio = new AnimationAudioSaveInfo
                {
                    Name = this.Audio.Name,
                    Source = this.Audio.Source
                };
            }
            saveInfo.Duration = this.Duration;
            saveInfo.AccelerationRatio = this.AccelerationRatio;
            saveInfo.DecelerationRatio = this.DecelerationRatio;

            return saveInfo;
        }

        #endregion

        #region 从存储信息中恢复设置

        /// <summary>
        /// 从存储信息中恢复设置
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        /// <param name="saveInfo">存储信息</param>
        public void SetSaveInfo(AnimationSaveInfo saveInfo)
        {
            // Null is rejected before any setting is touched.
            if (saveInfo == null) throw new ArgumentException(nameof(saveInfo));
            // Without a saved audio source the current Audio is kept, not cleared.
            if (saveInfo.AnimationAudio?.Source != null)
            {
                this.Audio = new AnimationAudio(saveInfo.AnimationAudio.Name, saveInfo.AnimationAudio.Source);
            }
            // Values are restored through the setters, so they are clamped again (a saved Duration
            // of 0 comes back as 1 ms) and PropertyChanged fires for each change.
            this.Duration = saveInfo.Duration;
            this.AccelerationRatio = saveInfo.AccelerationRatio;
            this.DecelerationRatio = saveInfo.DecelerationRatio;

            // Derived state is restored last, after the shared timing values are in place.
            this.SetSaveInfoData(saveInfo);
        }
        #endregion

        #region 播放音频

        /// <summary>
        /// 播放音频
        /// </summary>
        public virtual void PlayAudio()
        {
            // Does nothing when there is no Audio or it has no source.
            if (this.Audio?.Source == null) return;
            // One player per animation, created on first use. It is reopened with the current
            // source on each call, so a changed Audio takes effect at the next play.
            if(this._mediaPlayer == null) this._mediaPlayer = new MediaPlayer();
            this._mediaPlayer.Open(this.Audio.Source);
            this._mediaPlayer.Play();
        }

        #endregion

        #region 停止音频

        /// <summary>
        /// 停止音频
        /// </summary>
        public virtual void StopAudio()
        {
            // Does nothing if audio was never played.
            this._mediaPlayer?.Stop();
        }
        
        #endregion

        #region 属性改变时

        /// <summary>
        /// 当属性改变时
        /// </summary>
        /// <param name="propertyName">属性的名称</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When called without an argument, the caller's member name is used; the setters here
            // pass nameof explicitly.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 完成时

        /// <summary>
        /// 动画播放完成时
        /// </summary>
        protected virtual void OnCompleted()
        {
            // Raises Completed with a new empty EventArgs; derived overrides restore visuals and
            // clear their playing flags around this call.
            this.Completed?.Invoke(this, new EventArgs());
        }

        #endregion

        #region 获取存储信息

        /// <summary>
        /// 获取存储信息
        /// </summary>
        /// <returns></returns>
        protected virtual AnimationSaveInfo GetSaveInfoData()
        {
            // The base save info carries no derived data; overrides call this and add their own
            // fields.
            return new AnimationSaveInfo();
        }

        #endregion

        #region 从存储信息中恢复设置

        /// <summary>
        /// 从存储信息中恢复设置
        /// </summary>
        /// <param name="saveInfo">存储信息</param>
        protected virtual void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
        }
        #endregion

        #region 最小持续时间

        /// <summary>
        /// 最小持续时间
        /// </summary>
        private readonly TimeSpan _minimumDuration = TimeSpan.FromMilliseconds(1);

        #endregion
        
        #region 默认持续时间

        /// <summary>
        /// 默认持续时间
        /// </summary>
        private readonly TimeSpan _defaultDuration = TimeSpan.FromMilliseconds(500);
        
        #endregion

        #region 默认加速比例

        /// <summary>
        /// 默认加速比例
        /// </summary>
        private readonly double _defaultAccelerationRatio = 0;

        #endregion

        #region 默认减速比例

        /// <summary>
        /// 默认减速比例
        /// </summary>
        private readonly double _defaultDecelerationRatio = 0;

        #endregion

        #region 媒体播放器

        /// <summary>
        /// 媒体播放器
        /// </summary>
        private MediaPlayer _mediaPlayer;

        #endregion

        #region 扩展

        /// <summary>
        /// 获取或者设置附加的可扩展的属性
        /// </summary>
        public ExtensionCollection<IAnimation> Extensions { get; }

        #endregion
    }
}
