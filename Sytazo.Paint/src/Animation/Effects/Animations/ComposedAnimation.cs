/*
 * Plays a set of child animations at the same time and reports completion once, after the last of
 * them finishes. Begin starts every child through BeginWithoutAudio and tracks them in
 * m_playingAnimations, removing each one as its Completed event fires. The composite's own sound
 * comes from a one-shot timer armed for the start offset. Property changes are copied by name onto
 * the children. Saving nests each child's save data, tagged with its type key, and loading
 * rebuilds the children from those entries in order.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using Sytazo.Paint.Animation.Storage;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;


namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 同时播放的复合动画类。
    /// </summary>
    public class ComposedAnimation : Animation
    {
        /// <summary>
        /// Children still running in the current play; it is emptied at each Begin and drained by
        /// Animation_Completed.
        /// </summary>
        private readonly System.Collections.Generic.List<IAnimation> m_playingAnimations = new System.Collections.Generic.List<IAnimation>();
        private readonly Timer m_playAudioTimer = new Timer();
        /// <summary>
        /// True from a Begin that has at least one child until OnCompleted; Stop uses it to skip
        /// work, and the delayed audio checks it before playing.
        /// </summary>
        private bool m_isAnimationPlaying;
        /// <summary>
        /// 子动画。
        /// </summary>
        public ObservableCollection<IAnimation> Children { get; set; }

        internal ComposedAnimation()
        {
            Initialize();
        }

        protected ComposedAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// 重写的 属性更改的事件响应函数。
        /// </summary>
        /// <remarks>
        /// 当该组合动画的相应属性更改时，修改子动画中的相应属性。
        /// </remarks>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Audio is left on the composite, since children are always begun through
            // BeginWithoutAudio.
            if (e.PropertyName == "Audio")
            {
                return;
            }

            foreach (var animation in Children)
            {
                // The new value is read by reflection from this instance and written to each child
                // that has a public property of the same name; the null-conditional set skips
                // children without one.
                var value = GetType().GetProperty(e.PropertyName).GetValue(this);
                var pi = animation.GetType().GetProperties().FirstOrDefault(p => p.Name == e.PropertyName);
                pi?.SetValue(animation, value);
            }
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var saveInfoData = base.GetSaveInfoData();
            // A fresh list is built on each save, so repeated saves do not pile up entries.
            saveInfoData.Children = new System.Collections.Generic.List<AnimationSaveInfo>();
            foreach (var child in Children)
            {
                var childSaveInfo = ((ISavable<AnimationSaveInfo>)child).GetSaveInfo();
                // The child's type key is stored next to its data for use when loading.
                childSaveInfo.Type = child.GetAnimationTypeKey();
                saveInfoData.Children.Add(childSaveInfo);
            }
            return saveInfoData;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            base.SetSaveInfoData(saveInfo);
            // Existing children are dropped first, so loading replaces them rather than appending.
            Children.Clear();
            foreach (var childSaveInfo in saveInfo.Children)
            {
                var child = childSaveInfo.CreateAnimation();
                // An entry that yields no animation aborts the load, with the entry's text as the
                // message; children added before it stay in Children.
                if (child == null)
                {
                    throw new ArgumentException(childSaveInfo.ToString());
                }
                // Loaded children take this composite's owner and easing function before
                // SetSaveInfo applies their own saved data.
                child.Owner = Owner;
                child.EasingFunction = EasingFunction;
                InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>().SetSaveInfo(child, childSaveInfo);
                Children.Add(child);
            }
        }
        public override void Begin()
        {
            Begin(true);
        }

        void Begin(bool isNeedAudio)
        {
            m_playingAnimations.Clear();
            foreach (var animation in Children)
            {
                animation.IsHideOwnerInBeginTime = IsHideOwnerInBeginTime;
                // Detaching before attaching keeps a child that is begun again from getting a
                // second handler and counting twice.
                animation.Completed -= Animation_Completed;
                animation.Completed += Animation_Completed;
                m_playingAnimations.Add(animation);
                animation.BeginWithoutAudio();
            }
            SetTimer(isNeedAudio);

            m_isAnimationPlaying = m_playingAnimations.Any();
            // With no children, completion is raised at once through the base; the audio timer
            // armed just above still fires, but plays nothing because m_isAnimationPlaying is
            // false.
            if (!m_isAnimationPlaying)
            {
                base.OnCompleted();
            }
        }

        public override void Stop()
        {
            // Sound is stopped even when nothing is playing; the rest is skipped so an idle
            // composite does not raise Completed.
            StopAudio();
            if (!m_isAnimationPlaying)
            {
                return;
            }
            foreach (var animation in Children)
            {
                animation.Stop();
            }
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
            // Stopping the audio timer here keeps a pending start sound from playing after an
            // early stop.
            m_playAudioTimer.Stop();
            m_isAnimationPlaying = false;
        }

        private void Initialize()
        {
            Children = new ObservableCollection<IAnimation>();
            // Subscribed once per instance by both constructors, so every property change is
            // mirrored to the children.
            PropertyChanged += OnPropertyChanged;
        }

        private void Animation_Completed(object sender, EventArgs e)
        {
            var animation = (IAnimation)sender;
            // The handler is removed so that the child finishing again outside this play is not
            // counted.
            animation.Completed -= Animation_Completed;
            m_playingAnimations.Remove(animation);
            // Completes only when the last running child has finished. With no children, Begin
            // raises completion itself.
            if (!m_playingAnimations.Any())
            {
                OnCompleted();
            }
        }

        private void SetTimer(bool isNeedAudio)
        {
            m_playAudioTimer.Stop();
            // Only a Begin with sound arms the timer. The interval is BeginTime plus 1 ms because
            // System.Timers.Timer needs a positive interval: BeginTime 0 gives 1 ms, and 300 ms
            // gives 301 ms.
            if (isNeedAudio)
            {
                //开始动画前播放音频
                m_playAudioTimer.Interval = BeginTime.TotalMilliseconds + 1;
                // Removing before adding keeps exactly one subscription across repeated Begins.
                m_playAudioTimer.Elapsed -= PlayAudioTimerOnTick;
                m_playAudioTimer.Elapsed += PlayAudioTimerOnTick;
                m_playAudioTimer.Start();
            }
        }

        private void PlayAudioTimerOnTick(object sender, ElapsedEventArgs e)
        {
            // One-shot: the handler detaches itself, so sound plays once per Begin. Elapsed is
            // raised on a thread-pool thread, so playback is handed to the UI thread and skipped
            // if the animation has been stopped.
            m_playAudioTimer.Elapsed -= PlayAudioTimerOnTick;
            m_playAudioTimer.Stop();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (m_isAnimationPlaying)
                {
                    PlayAudio();
                }
            }));
        }
    }
}
