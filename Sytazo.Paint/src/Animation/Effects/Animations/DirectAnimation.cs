/*
 * Base for animations built on a WPF storyboard that subclasses fill through InitializeStoryboard.
 * The played Storyboard wraps CustomStoryboard, which carries the start offset and repeat count.
 * When the owner is to be hidden until the start, it also holds one delay stage from
 * AniamtionDelayInManager. Completion comes from whichever fires first during a play: the
 * storyboard's Completed event or a DispatcherTimer set to the computed end time.
 * m_isAnimationPlaying makes the later of the two do nothing. Sound plays at once, or after
 * BeginTime on a one-shot timer.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;
using Duration = System.Windows.Duration;


namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 直接动画。
    /// </summary>
    public abstract class DirectAnimation : Animation
    {
        /// <summary>
        /// Set once the delay stage has been added to AnimationStoryboard; it stays set, so later
        /// Begins reuse that stage instead of adding another.
        /// </summary>
        bool m_hasHidden;
        private bool m_isAnimationPlaying;
        private readonly AniamtionDelayInManager m_delayInManager = new AniamtionDelayInManager();
        private readonly Timer m_playAudioTimer = new Timer();
        /// <summary>
        /// Backup completion timer on the creating thread's dispatcher; its Dispatcher also
        /// marshals the audio callback.
        /// </summary>
        private readonly DispatcherTimer m_animationCompleteTimer = new DispatcherTimer();

        /// <summary>
        /// 动画故事板。
        /// </summary>
        private ParallelTimeline m_customStoryboard;

        /// <summary>
        /// Subclasses put their timelines here; in the wrapper it sits beside at most the one delay
        /// stage.
        /// </summary>
        protected ParallelTimeline CustomStoryboard
        {
            get { return m_customStoryboard; }
            private set { m_customStoryboard = value; }
        }

        /// <summary>
        /// 带延时的包装故事板。
        /// </summary>
        /// <remarks>
        /// 这是最终用于播放的故事板，
        /// 其子节点包含延时阶段和自定义动画。
        /// </remarks>
        private Storyboard animationStoryboard;

        private Storyboard AnimationStoryboard
        {
            get { return animationStoryboard; }
            set { animationStoryboard = value; }
        }

        private AniamtionDelayInManager DelayInManager => m_delayInManager;

        /// <summary>
        /// 初始化直接动画的新实例。
        /// </summary>
        protected DirectAnimation()
        {
            Initialize();
        }

        /// <summary>
        /// 初始化直接动画的新实例。
        /// </summary>
        protected DirectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        protected abstract void InitializeStoryboard();

        public override void Begin()
        {
            Begin(true);
        }

        public void Begin(bool isNeedAudio)
        {
            // Runs on every Begin, so the subclass sees the current property values.
            InitializeStoryboard();
            if (IsHideOwnerInBeginTime && !m_hasHidden)
            {
                m_hasHidden = true;
                AnimationStoryboard.Children.Add(DelayInManager.GetDelayInAniamtion(Owner, BeginTime));
            }

            // Must be true before the storyboard and the backup timer start, because both
            // completion paths ignore events while it is false.
            m_isAnimationPlaying = true;

            AnimationStoryboard.Begin();
            StartCompletedTimer();
            SetTimer(isNeedAudio);
        }

        public override void Stop()
        {
            StopAudio();
            // Sound is stopped even when idle; the rest is skipped so an idle animation does not
            // raise Completed.
            if (!m_isAnimationPlaying)
            {
                return;
            }
            AnimationStoryboard.Stop();
            OnCompleted();
        }

        public override void BeginWithoutAudio()
        {
            Begin(false);
        }

        /// <inheritdoc />
        protected override void OnCompleted()
        {
            base.OnCompleted();
            // Only an instance that has added a delay stage notifies DelayInManager.
            if (IsHideOwnerInBeginTime && m_hasHidden)
            {
                DelayInManager.OnCompleted();
            }
            m_playAudioTimer.Stop();
            m_animationCompleteTimer.Stop();
            m_isAnimationPlaying = false;
        }

        private void Initialize()
        {
            // FillBehavior.Stop makes animated values fall back to their base values when the
            // storyboard ends. The Completed handler checks m_isAnimationPlaying, so it does
            // nothing once Stop or the backup timer has already completed the play.
            AnimationStoryboard = new Storyboard { FillBehavior = FillBehavior.Stop };
            AnimationStoryboard.Completed += (sender, e) =>
            {
                if (m_isAnimationPlaying)
                {
                    OnCompleted();
                }
            };

            CustomStoryboard = new ParallelTimeline { FillBehavior = FillBehavior.Stop };
            AnimationStoryboard.Children.Add(CustomStoryboard);

            PropertyChanged += DirectAnimation_PropertyChanged;

            // Applied once at construction and again after every property change, whichever
            // property changed.
            ApplyBeginTime();
        }

        private void DirectAnimation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplyBeginTime();
        }

        private void ApplyBeginTime()
        {
            if (CustomStoryboard != null)
            {
                // new RepeatBehavior(double) takes an iteration count, so a RepeatBehavior of 2
                // plays CustomStoryboard twice after its BeginTime offset.
                CustomStoryboard.BeginTime = BeginTime;
                CustomStoryboard.RepeatBehavior = new RepeatBehavior(RepeatBehavior);
            }

            if (IsHideOwnerInBeginTime)
            {
                // The delay is kept in step with BeginTime only while the owner is to be hidden.
                DelayInManager?.SetDelay(BeginTime);
            }
        }
        private void SetTimer(bool isNeedAudio)
        {
            m_playAudioTimer.Stop();
            if (isNeedAudio)
            {
                // A zero or negative BeginTime plays sound at once, since System.Timers.Timer
                // needs a positive interval; 500 ms waits 500 ms.
                if (BeginTime.TotalMilliseconds <= 0)
                {
                    PlayAudio();
                }
                else
                {
                    //开始动画前播放音频
                    m_playAudioTimer.Interval = BeginTime.TotalMilliseconds;
                    // Removing before adding keeps one subscription across repeated Begins.
                    m_playAudioTimer.Elapsed -= PlayAudioTimerOnTick;
                    m_playAudioTimer.Elapsed += PlayAudioTimerOnTick;
                    m_playAudioTimer.Start();
                }
            }
        }

        private void PlayAudioTimerOnTick(object sender, EventArgs e)
        {
            // One-shot: sound plays once per Begin. Elapsed is raised on a thread-pool thread, so
            // playback is handed to the UI thread and skipped if the animation has been stopped.
            m_playAudioTimer.Elapsed -= PlayAudioTimerOnTick;
            m_playAudioTimer.Stop();
            // The DispatcherTimer's Dispatcher belongs to the thread that created this instance,
            // so PlayAudio runs there.
            m_animationCompleteTimer.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (m_isAnimationPlaying)
                {
                    PlayAudio();
                }
            }));
        }

        private void StartCompletedTimer()
        {
            m_animationCompleteTimer.Stop();
            // The backup end time is the delay, the start offset, one Duration per repeat, plus 1
            // ms. DelayTime 0, BeginTime 500 ms, Duration 2 s and RepeatBehavior 2 give 4501 ms.
            // Fractional repeat counts are kept, so 1.5 adds one and a half Durations.
            m_animationCompleteTimer.Interval = DelayTime +
                                                BeginTime +
                                                new TimeSpan((long)Math.Ceiling(Duration.Ticks * (double)RepeatBehavior)) +
                                                TimeSpan.FromMilliseconds(1);
            // Removing first keeps a single Tick handler over repeated Begins.
            m_animationCompleteTimer.Tick -= CompletedTimerOnTick;
            m_animationCompleteTimer.Tick += CompletedTimerOnTick;
            m_animationCompleteTimer.Start();
        }

        private void CompletedTimerOnTick(object sender, EventArgs e)
        {
            if (m_isAnimationPlaying == true)
            {
                // The storyboard is stopped in case it is still running. OnCompleted then stops
                // this timer, which would otherwise keep repeating.
                AnimationStoryboard.Stop();
                OnCompleted();
            }
        }
    }
}
