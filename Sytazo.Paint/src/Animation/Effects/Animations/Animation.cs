/*
 * Provides the base for animations played on a UI element. It holds the timing settings, an
 * optional sound clip, and the property-change and completion events. Subclasses supply Begin,
 * Stop and BeginWithoutAudio. GetSaveInfo and SetSaveInfo copy duration, delay, acceleration and
 * deceleration ratios, repeat value and audio to and from an AnimationSaveInfo, and subclasses add
 * their own data through GetSaveInfoData and SetSaveInfoData. Audio plays through an adapter taken
 * lazily from AnimationMediaPlayerManager's default proxy. The adapter is dropped on a media
 * failure or in StopAudio, and the next PlayAudio fetches a new one.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Paint.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.ComponentModel;
using TimeSpan = System.TimeSpan;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public abstract class Animation : DependencyObject, IAnimation
    {
        /// <summary>
        /// Created last in the constructor and handed this instance, so the property setters that
        /// run earlier in the constructor cannot reach it.
        /// </summary>
        private readonly ExtensionCollection<IAnimation> _extensions;
        /// <summary>
        /// Backing delegates for the explicit event accessors, raised by OnPropertyChanged and
        /// OnCompleted.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        private EventHandler _completed;
        private IEasingFunction _easingFunction;
        private bool _hideOwnerInBeginTime;
        private TimeSpan _delayTime;
        private UIElement _owner;
        private TimeSpan _duration;
        /// <summary>
        /// Duration's setter substitutes this 1 ms value for any zero or negative duration, so
        /// Duration is never zero or less.
        /// </summary>
        private readonly TimeSpan _minimumDuration = TimeSpan.FromMilliseconds(1);
        /// <summary>
        /// Applied by the constructor, so a new animation lasts 500 ms until told otherwise.
        /// </summary>
        private readonly TimeSpan _defaultDuration = TimeSpan.FromMilliseconds(500);
        private TimeSpan _beginTime;
        private IAnimationAudio _audio;
        /// <summary>
        /// Null until the first PlayAudio that has a source. It is reset to null by
        /// MediaPlayerOnMediaFailed and StopAudio, which makes the next PlayAudio fetch a fresh
        /// adapter.
        /// </summary>
        private IAudioMediaAdapter mediaPlayerLocal;
        private double _accelerationRatio;
        private double _decelerationRatio;
        /// <summary>
        /// Held as a double; the setter turns any non-positive value into 1.
        /// </summary>
        private double _repeatBehavior;

        /// <summary>
        /// 公共扩展集合，可通过继承 IExtension 并添加至集合中实现扩展
        /// </summary>
        public ExtensionCollection<IAnimation> Extensions
        {
            get { return _extensions; }
        }

        /// <summary>
        /// 属性改变通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 动画播放完成通知
        /// </summary>
        public event EventHandler Completed
        {
            add { _completed += value; }
            remove { _completed -= value; }
        }

        /// <summary>
        /// 动画播放的目标
        /// </summary>
        public UIElement Owner
        {
            get { return _owner; }
            set
            {
                // Reference comparison, so reassigning the same element raises no notification.
                if (_owner == value)
                    return;
                _owner = value;
                OnPropertyChanged(nameof(Owner));
            }
        }

        /// <summary>
        /// 动画开始前会等待的时长
        /// </summary>
        public TimeSpan BeginTime
        {
            get { return _beginTime; }
            set
            {
                if (_beginTime == value) return;
                _beginTime = value;
                OnPropertyChanged(nameof(BeginTime));
            }
        }

        // <summary>
        // 动画音频
        // </summary>
        public IAnimationAudio Audio
        {
            get => _audio;
            set
            {
                if (ReferenceEquals(_audio, value))
                    return;
                _audio = value;
                OnPropertyChanged(nameof(Audio));
            }
        }

        /// <summary>
        /// 动画总时长
        /// </summary>
        public TimeSpan Duration
        {
            get { return _duration; }
            set
            {
                // Non-positive input is replaced rather than rejected: TimeSpan.Zero or -2 s both
                // become 1 ms before the equality check.
                if (value <= TimeSpan.Zero)
                    value = _minimumDuration;

                if (_duration == value) return;
                _duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }

        /// <summary>
        /// 动画加速阶段的速率比
        /// </summary>
        public double AccelerationRatio
        {
            get { return _accelerationRatio; }
            set
            {
                // Out-of-range input is reset to 0, not clamped. For example, 1.5 becomes 0, not
                // 1.
                if (value < 0 || value > 1)
                    value = 0;
                // Keeps the two ratios summing to at most 1 by shrinking the other one. For
                // example, with deceleration 0.6, setting acceleration 0.7 first lowers
                // deceleration to 0.3 and then stores 0.7.
                if (value + DecelerationRatio > 1)
                    DecelerationRatio = 1 - value;
                // double.Epsilon is the smallest positive double, so this returns early only when
                // the two values are exactly equal.
                if (Math.Abs(_accelerationRatio - value) < double.Epsilon) return;
                _accelerationRatio = value;
                OnPropertyChanged(nameof(AccelerationRatio));
            }
        }

        /// <summary>
        /// 动画减速阶段的速率比
        /// </summary>
        public double DecelerationRatio
        {
            get { return _decelerationRatio; }
            set
            {
                // Same rules as AccelerationRatio, with the roles swapped: out-of-range input
                // becomes 0, and acceleration is reduced if the sum would pass 1.
                if (value < 0 || value > 1)
                    value = 0;
                if (value + AccelerationRatio > 1)
                    AccelerationRatio = 1 - value;
                if (Math.Abs(_decelerationRatio - value) < double.Epsilon) return;
                _decelerationRatio = value;
                OnPropertyChanged(nameof(DecelerationRatio));
            }
        }

        public double RepeatBehavior
        {
            get { return _repeatBehavior; }
            set
            {
                // Zero or negative becomes 1. PropertyChanged is raised on every assignment, even
                // when the value does not change.
                _repeatBehavior = value <= 0 ? 1 : value;
                OnPropertyChanged(nameof(RepeatBehavior));
            }
        }

        /// <summary>
        /// 缓动曲线函数
        /// </summary>
        public IEasingFunction EasingFunction
        {
            get { return _easingFunction; }
            // Unlike the timing properties, this raises no PropertyChanged, and GetSaveInfo does
            // not write it.
            set { _easingFunction = value; }
        }

        /// <summary>
        /// 是否动画播放之前隐藏所有者 - 由于元素变换通过添加装饰器实现，在部分系统上，装饰器绘制出现延迟效果，出于保证用户体验考虑，推荐使用
        /// </summary>
        public bool IsHideOwnerInBeginTime
        {
            get { return _hideOwnerInBeginTime; }
            // Plain flag with no notification; GetSaveInfo does not write it.
            set { _hideOwnerInBeginTime = value; }
        }

        /// <summary>
        /// 当前延时时长
        /// </summary>
        internal TimeSpan DelayTime
        {
            get { return _delayTime; }
            set { _delayTime = value; }
        }

        protected Animation()
        {
            // The defaults go through the setters. The two ratio assignments hit the equality
            // check and return early, because the fields already hold 0.
            Duration = _defaultDuration;

            RepeatBehavior = 1;
            AccelerationRatio = 0;
            DecelerationRatio = 0;
            _extensions = new ExtensionCollection<IAnimation>(this);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the defaults are in place before Owner is
        /// assigned.
        /// </summary>
        protected Animation(UIElement owner) : this()
        {
            Owner = owner;
        }

        public abstract void Begin();

        public abstract void Stop();

        public abstract void BeginWithoutAudio();

        /// <summary>
        /// The subclass builds the object first, and the base fields are then written over it.
        /// AnimationAudio is filled only when the current audio has a source; otherwise it keeps
        /// whatever GetSaveInfoData put there.
        /// </summary>
        public AnimationSaveInfo GetSaveInfo()
        {
            var saveInfo = GetSaveInfoData();

            if (Audio?.Source != null)
            {
                saveInfo.AnimationAudio = new AnimationAudioSaveInfo
                {
                    Name = Audio.Name,
                    Source = Audio.Source,
                };
            }
            saveInfo.Duration = Duration;
            saveInfo.Delay = BeginTime;
            saveInfo.AccelerationRatio = AccelerationRatio;
            saveInfo.DecelerationRatio = DecelerationRatio;
            saveInfo.RepeatBehavior = RepeatBehavior;
            return saveInfo;
        }

        /// <summary>
        /// Throws ArgumentException for null. Values pass through the setters, so they are
        /// normalised: a saved Duration of zero loads as 1 ms. Acceleration is applied before
        /// deceleration, so the deceleration setter may lower acceleration if the pair exceeds 1.
        /// The base state is fully loaded before SetSaveInfoData runs, and an entry without an
        /// audio source leaves the current Audio untouched.
        /// </summary>
        public void SetSaveInfo(AnimationSaveInfo saveInfo)
        {
            if (saveInfo == null) throw new ArgumentException(nameof(saveInfo));

            if (saveInfo.AnimationAudio?.Source != null)
            {
                Audio = new AnimationAudio(saveInfo.AnimationAudio.Name, saveInfo.AnimationAudio.Source);
            }
            Duration = saveInfo.Duration;
            BeginTime = saveInfo.Delay;
            AccelerationRatio = saveInfo.AccelerationRatio;
            DecelerationRatio = saveInfo.DecelerationRatio;
            RepeatBehavior = saveInfo.RepeatBehavior;
            SetSaveInfoData(saveInfo);
        }

        /// <summary>
        /// Returns without doing anything when there is no audio source. Any failure in getting or
        /// starting the adapter is rethrown as InvalidOperationException carrying the source's
        /// OriginalString.
        /// </summary>
        public virtual void PlayAudio()
        {
            try
            {
                if (Audio?.Source == null) return;
                if (mediaPlayerLocal == null)
                {
                    // The failure handler is attached once per adapter, when it is created, not on
                    // each play.
                    mediaPlayerLocal = AnimationMediaPlayerManager.GetDefualtMediaProxy()
                                                                  .GetAudioMediaAdapter();
                    mediaPlayerLocal.Failed += MediaPlayerOnMediaFailed;
                }

                // Source is assigned on every call, so a reused adapter plays whatever Audio
                // currently holds.
                mediaPlayerLocal.Source = Audio.Source;
                mediaPlayerLocal.Play();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Animation PlayAudio Error,OriginalString:" + Audio.Source.OriginalString, ex);
            }
        }

        /// <summary>
        /// Closes the failed adapter and logs any error from Close. The finally block always clears
        /// the field and logs the media error code, so the next PlayAudio starts with a new
        /// adapter.
        /// </summary>
        private void MediaPlayerOnMediaFailed(object sender, MediaFailedEventArgs mediaFailedEventArgs)
        {
            try
            {
                mediaPlayerLocal.Close();
            }
            catch (Exception e)
            {
                Sytazo.IO.Log.Error(e);
            }
            finally
            {
                mediaPlayerLocal = null;
                Sytazo.IO.Log.Error(mediaFailedEventArgs.ErrorCode.ToString(), mediaFailedEventArgs.Exception);
            }
        }

        /// <summary>
        /// The field is copied to a local and cleared before Close is queued. The background task
        /// therefore closes this adapter even if PlayAudio creates a new one meanwhile. Stop runs
        /// on the calling thread, and Close runs on the thread pool.
        /// </summary>
        public virtual void StopAudio()
        {
            var mediaPlayer = mediaPlayerLocal;
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayerLocal = null;

                Task.Run(() =>
                {
                    mediaPlayer.Close();
                });
            }
        }

        /// <summary>
        /// Every caller shown passes nameof explicitly; CallerMemberName only fills in the name
        /// when it is omitted.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnCompleted()
        {
            _completed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Hook for subclasses to return their own save-info object. Base timing and audio fields
        /// are written onto it afterwards by GetSaveInfo.
        /// </summary>
        protected virtual AnimationSaveInfo GetSaveInfoData()
        {
            return new AnimationSaveInfo();
        }

        /// <summary>
        /// Hook for subclasses to read their own data. It is called last in SetSaveInfo, after the
        /// base properties are set.
        /// </summary>
        protected virtual void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
        }

        /// <summary>
        /// Forwards to AnimationMediaPlayerManager. In debug mode it throws if a proxy already
        /// exists, including one created lazily by an earlier PlayAudio.
        /// </summary>
        public static void SetAudioProxy(IMediaProxy mediaProxy)
        {
            AnimationMediaPlayerManager.SetDefualtMediaProxy(mediaProxy);
        }
    }
}
