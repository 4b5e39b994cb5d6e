/*
 * Steps through one slide's animations that have no trigger source, with _playingIndex holding the
 * index of the last animation started (-1 before any). PlayNext groups the next animations by
 * trigger into _playingList and starts the first group; OnAnimationCompleted starts each following
 * group once every animation of the current one has finished. PlayPrevious walks back to the last
 * click-started animation and undoes those steps. PreparePlaying, GoToPlayedState and
 * InternalExitPlaying set each owner element's visibility and hit testing directly to match a
 * given progress, and InternalExitPlaying resets the index to -1, clears IsPlaying and raises
 * PlayingCompleted.
 */
namespace Sytazo.Paint.Effects.Animations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Sytazo.Linq;

    /// <summary>
    /// 定义了控制幻灯动画播放的方法集。
    /// </summary>
    public class SlideAnimationPlayer : ISlideAnimationPlayer
    {
        /// <summary>
        /// 当开始播放一组动画时调用。
        /// </summary>
        public EventHandler<ProgressingEventArgs> ProgressChanged;

        /// <summary>
        /// 标识播放动画时是否将动画所属元素取消选中。
        /// </summary>
        protected bool IsPlayingUnselect { get; set; }

        #region Fields
        /// <summary>
        /// 所有的动画队列。
        /// </summary>
        private List<IAnimation> _allAnimations;

        /// <summary>
        /// 表示当前正在播放的动画索引。
        /// </summary>
        private int _playingIndex = -1;

        /// <summary>
        /// 正在播放的动画队列。
        /// </summary>
        private readonly List<List<IAnimation>> _playingList = new List<List<IAnimation>>();
        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// 初始化 <see cref="SlideAnimationPlayer"/> 类的新实例。
        /// </summary>
        public SlideAnimationPlayer(Slide slide)
        {
            // A null slide is rejected before any state is set.
            if (slide == null)
            {
                throw new NullReferenceException("slide");
            }

            // The animation list is captured once here; GoToPlayedState reloads it only when not
            // playing.
            this.Initialzie(slide);

            // By default each animation's owner is deselected as the animation starts.
            IsPlayingUnselect = true;
        }

        #endregion

        #region Properties/Indexers/Events

        /// <summary>
        /// 获取一个布尔值标识当前是否正在播放中。
        /// </summary>
        public bool IsPlaying { get; protected set; }

        /// <summary>
        /// 获取当前已经播放的动画的索引。
        /// </summary>
        public int CurrentIndex => this._playingIndex;

        /// <summary>
        /// 获取当前播放幻灯的动画总数。
        /// </summary>
        public int TotalCount
        {
            get
            {
                // Reports zero outside a show even though the constructor has already filled
                // _allAnimations.
                if (!this.IsPlaying)
                {
                    return 0;
                }

                return this._allAnimations.Count;
            }
        }

        /// <summary>
        /// 表示拥有幻灯的播放状态和动作的实例。
        /// </summary>
        public Slide Slide { get; private set; }

        /// <summary>
        /// 获取当前播放幻灯的动画集合。
        /// </summary>
        public IList<IAnimation> Animations => this._allAnimations;

        /// <summary>
        /// 全部动画播放完毕后发生。
        /// </summary>
        public event EventHandler PlayingCompleted;

        /// <summary>
        /// 当动画播放完毕后发生。
        /// </summary>
        public event Action<IAnimation> AnimationCompleted;

        #endregion

        #region Implementation of ISlideAnimationPlayer

        /// <summary>
        /// 准备播放动画序列。
        /// </summary>
        public virtual void PreparePlaying()
        {
            // 还原所有的状态，使其处于只播放了第一步动画的状态
            for (var i = this._allAnimations.Count - 1; i >= 0; i--)
            {
                // The loop runs from last to first, so for an element with several animations the
                // earliest one sets its starting state: hidden and not clickable if it makes the
                // element appear, otherwise visible and clickable.
                var animation = this._allAnimations[i];
                var owner = animation.Owner;
                var isAppearance = animation.GetAnimationType() == AnimationCategory.Appearance;

                owner.IsHitTestVisible = !isAppearance;
                owner.Visibility = isAppearance ? Visibility.Hidden : Visibility.Visible;

                (animation as IAnimationState)?.BackToPreparingState();
            }

            // If animations were already played, their end states are applied again so the
            // prepared state matches the current progress.
            if (this._playingIndex >= 0)
            {
                this.GoToPlayedState(this._playingIndex);
            }

            this.IsPlaying = true;
        }

        /// <summary>
        /// 进入所有动画播放之后的状态。
        /// </summary>
        public virtual void GoToAllPlayedState()
        {
            // Passing the last index applies the end state of every animation; with none, -1 makes
            // GoToPlayedState return at once.
            this.GoToPlayedState(this._allAnimations.Count - 1);
        }

        /// <summary>
        /// 进入指定索引为止的动画全部播放之后的状态。
        /// </summary>
        /// <param name="index">指定的动画索引。</param>
        public virtual void GoToPlayedState(int index)
        {
            // An out-of-range index, including -1, leaves everything unchanged.
            if (index < 0 || index >= this._allAnimations.Count)
            {
                return;
            }

            if (!this.IsPlaying)
            {
                // Outside a show the list is reloaded from the slide, again skipping animations
                // with a trigger source, before playback is marked as started.
                this._allAnimations = this.Slide.GetAnimations().Where(x => !x.HasTriggerSource()).ToList();
                this.IsPlaying = true;
            }

            // End states are applied in sequence order, so for an element with several animations
            // the last one up to index decides its visibility; other categories leave visibility
            // alone.
            for (var i = 0; i <= index; i++)
            {
                var animation = this._allAnimations[i];
                var owner = animation.Owner;

                (animation as IAnimationState)?.GoToPlayedState();

                switch (animation.GetAnimationType())
                {
                    case AnimationCategory.Appearance:
                        owner.IsHitTestVisible = true;
                        owner.Visibility = Visibility.Visible;
                        break;
                    case AnimationCategory.Disappearance:
                        owner.IsHitTestVisible = false;
                        owner.Visibility = Visibility.Hidden;
                        break;
                }
            }

            this._playingIndex = index;
        }

        /// <summary>
        /// 动画播放时，停止播放并进入当前阶段将要播放的状态。
        /// </summary>
        public virtual void StopPlaying()
        {
            this.StopPlayingAnimations();
        }

        /// <summary>
        /// 退出动画放映状态。
        /// </summary>
        public virtual void ExitPlaying()
        {
            this.InternalExitPlaying();
        }

        /// <summary>
        /// 播放下一步动画。
        /// </summary>
        /// <returns>如果成功播放则为 true ，否则返回 false。</returns>
        public virtual bool PlayNext()
        {
            // Any group still running is stopped first so it does not keep going alongside the
            // next step.
            this.StopPlayingAnimations();

            //这里判断的条件要放小于总数
            if (this._playingIndex >= this._allAnimations.Count - 1)
            {
                // Example: with 3 animations and _playingIndex at 2 nothing is left, so false is
                // returned.
                return false;
            }

            this._playingList.Clear();

            var index = this._playingIndex + 1;

            // Example: triggers Click, Before, After, Click from index 0 give groups [a0,a1] and
            // [a2]; the walk stops before the second Click, which waits for the next call.
            GetNextPlayingList(this._playingList, index);

            var animations = this._playingList.FirstOrDefault();

            if (animations == null || !animations.Any())
            {
                return false;
            }

            // Only the first group starts now; the rest start from OnAnimationCompleted.
            this.PlayAnimations(animations.ToArray());

            return true;
        }

        /// <summary>
        /// 回退到上一步动画之前的状态。
        /// </summary>
        /// <returns>如果成功回退则为 true ，否则返回 false。</returns>
        public virtual bool PlayPrevious()
        {
            this.StopPlayingAnimations();

            // At -1 nothing has been played, so there is nothing to undo.
            if (this._playingIndex < 0)
            {
                return false;
            }

            var animations = new List<IAnimation>();

            // Example: triggers Click, After with _playingIndex 1 collect a1 and then a0, stopping
            // at the Click, so the index drops back to -1 below.
            GetLastPlayedAnimations(animations, this._playingIndex);

            if (!animations.Any())
            {
                return false;
            }

            foreach (var item in animations)
            {
                (item as IAnimationState)?.BackToPreparingState();

                //回退时，出现的动画要保持影藏状态，消失的动画要显示，不可被点击
                if (item.GetAnimationType() == AnimationCategory.Appearance)
                {
                    item.Owner.Visibility = Visibility.Hidden;
                    item.Owner.IsHitTestVisible = false;
                }
                else
                {
                    item.Owner.Visibility = Visibility.Visible;
                    item.Owner.IsHitTestVisible = true;
                }

                // The index goes down once per undone animation.
                this._playingIndex--;
                this.Slide.AppendUnselect((Element)item.Owner);
            }

            return true;
        }

        #endregion


        #region Event Handling

        /// <summary>
        /// 当一个动画播放完毕后响应。
        /// </summary>
        /// <param name="animation">动画对象。</param>
        /// <returns>如果后续没有任何动画可供播放则返回 true ，否则返回 false 。</returns>
        protected virtual bool OnAnimationCompleted(IAnimation animation)
        {
            //出现动画播放完应变为显示状态、消失动画应影藏
            if (animation.GetAnimationType() == AnimationCategory.Disappearance)
            {
                // A finished disappearance hides its owner; any other animation is set to its
                // played state and its owner made clickable again.
                animation.Owner.Visibility = Visibility.Hidden;
            }
            else
            {
                (animation as IAnimationState)?.GoToPlayedState();
                
                animation.Owner.IsHitTestVisible = true;
            }

            this.AnimationCompleted?.Invoke(animation);
            // The handler is detached so a later Completed from this animation does not reach this
            // player unless PlayAnimation attaches it again.
            animation.Completed -= this.Animation_Completed;

            // The finished animation leaves its group; while the group still has members the step
            // is not over, so false is returned.
            var list = this._playingList.FirstOrDefault(l => l.Contains(animation));

            if (list != null)
            {
                list.Remove(animation);

                if (list.Any())
                {
                    return false;
                }

                this._playingList.Remove(list);
            }

            // Once a group empties it is dropped and the next group starts; when none remains,
            // true is returned.
            var nextList = this._playingList.FirstOrDefault();

            if (nextList == null || !nextList.Any())
            {
                return true;
            }

            this.PlayAnimations(nextList.ToArray());

            return false;
        }

        /// <summary>
        /// 执行退出放映状态时的内部操作。
        /// </summary>
        /// <param name="millisecondsToWait">表示退出之后需要暂停的时间。</param>
        protected void InternalExitPlaying(int millisecondsToWait = 0)
        {
            // Running animations and audio are stopped before states are restored.
            this.StopPlayingAnimations();

            if (millisecondsToWait > 0)
            {
                // Thread.Sleep blocks the calling thread for the given time before the restore.
                Thread.Sleep(millisecondsToWait);
            }
            // Every owner is shown and made clickable again whatever the progress.
            foreach (var animation in this._allAnimations)
            {
                animation.Completed -= this.Animation_Completed;
                animation.Owner.IsHitTestVisible = true;  //退出放映后，恢复元素的点击属性
                animation.Owner.Visibility = Visibility.Visible;
            }
            
            // Only animations up to the current index go back to their preparing state; unplayed
            // ones are left as they are.
            for (var i = 0; i <= this._playingIndex; i++)
            {
                (this._allAnimations[i] as IAnimationState)?.BackToPreparingState();
            }

            this._playingIndex = -1;
            this.IsPlaying = false;

            // PlayingCompleted is raised on every exit, not only after the last animation.
            this.OnPlayingCompleted();
        }


        /// <summary>
        /// 当全部动画播放完毕后引发 <see cref="PlayingCompleted"/> 事件。
        /// </summary>
        protected void OnPlayingCompleted()
        {
            this.PlayingCompleted?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Methods

        /// <summary>
        /// 初始化动画。
        /// </summary>
        /// <param name="slide">幻灯。</param>
        private void Initialzie(Slide slide)
        {
            this.Slide = slide;

            //过滤掉由触发器触发的动画。
            this._allAnimations = this.Slide.GetAnimations().Where(x => !x.HasTriggerSource()).ToList();
        }

        /// <summary>
        /// 当一个动画播放完毕后触发。
        /// </summary>
        /// <param name="sender">事件源。</param>
        /// <param name="e">事件数据。</param>
        private void Animation_Completed(object sender, EventArgs e)
        {
            // sender is cast to IAnimation, so Completed must be raised with the animation as
            // sender.
            this.OnAnimationCompleted((IAnimation)sender);
        }

        /// <summary>
        /// 获取一个动画列表。通过从第 1 个列表中取出一组动画进行播放。
        /// </summary>
        /// <param name="list">接收动画的列表集合。</param>
        /// <param name="index">要播放的动画索引。</param>
        private void GetNextPlayingList(ICollection<List<IAnimation>> list, int index)
        {
            // The recursion stops at the end of the sequence.
            if (index >= this._allAnimations.Count)
            {
                return;
            }

            var currentAnimation = this._allAnimations[index];
            var trigger = currentAnimation.GetTrigger();
            var lastList = list.LastOrDefault();

            // A Click animation only opens the first group, and ends the walk if a group already
            // exists; Before joins the current group, or opens one if none exists; After always
            // opens a new group; any other trigger ends the walk.
            switch (trigger)
            {
                case AnimationTrigger.Click:
                    if (lastList == null)
                    {
                        list.Add(new List<IAnimation> { currentAnimation });
                        GetNextPlayingList(list, ++index);
                    }
                    break;
                case AnimationTrigger.Before:
                    if (lastList == null)
                    {
                        list.Add(new List<IAnimation> { currentAnimation });
                    }
                    else
                    {
                        lastList.Add(currentAnimation);
                    }

                    GetNextPlayingList(list, ++index);
                    break;
                case AnimationTrigger.After:
                    list.Add(new List<IAnimation> { currentAnimation });
                    GetNextPlayingList(list, ++index);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 返回上一步播放的动画
        /// </summary>
        /// <param name="animations">动画集合。</param>
        /// <param name="index">动画序列的索引。</param>
        private void GetLastPlayedAnimations(ICollection<IAnimation> animations, int index)
        {
            if (index < 0 || index >= this._allAnimations.Count)
            {
                return;
            }

            var currentAnimation = this._allAnimations[index];
            var trigger = currentAnimation.GetTrigger();

            // Walks backward collecting animations until it has taken a Click one, which marks the
            // start of the step; Before and After keep walking, and any other trigger stops
            // without adding.
            switch (trigger)
            {
                case AnimationTrigger.Click:
                    animations.Add(currentAnimation);
                    return;
                case AnimationTrigger.Before:
                    animations.Add(currentAnimation);
                    GetLastPlayedAnimations(animations, --index);
                    break;
                case AnimationTrigger.After:
                    animations.Add(currentAnimation);
                    GetLastPlayedAnimations(animations, --index);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 播放指定的一组动画。
        /// </summary>
        /// <param name="animations">动画。</param>
        private void PlayAnimations(IEnumerable<IAnimation> animations)
        {
            var list = new List<IAnimation>();

            foreach (var animation in animations)
            {
                // The index advances once per animation started, so after a step it points at the
                // last animation of that step.
                this._playingIndex++;
                list.Add(animation);
                this.PlayAnimation(animation);
            }

            // ProgressChanged is raised once per group, after all its animations have begun.
            this.RaiseProgressChanged(new ProgressingEventArgs(list));
        }

        /// <summary>
        /// 播放指定的动画。
        /// </summary>
        /// <param name="animation">要播放的动画。</param>
        private void PlayAnimation(IAnimation animation)
        {
            // Removing before adding keeps one Completed subscription per animation however often
            // it is replayed.
            animation.Completed -= this.Animation_Completed;
            animation.Completed += this.Animation_Completed;
            animation.Owner.IsHitTestVisible = false;  //播放动画时，需要禁止点击属性
            // The owner is shown at the start so an appearance animation is visible while it runs.
            animation.Owner.Visibility = Visibility.Visible;

            if (this.IsPlayingUnselect)
            {
                this.Slide.AppendUnselect((Element)animation.Owner);
            }

            animation.Begin();
        }

        /// <summary>
        /// 停止所有正在播放中的动画。
        /// </summary>
        private void StopPlayingAnimations()
        {
            // 由于列表集合可能会被改变，只能使用副本进行遍历。
            foreach (var animation in this._playingList.SelectMany(list => list).ToArray())
            {
                animation.Stop();
            }
            this.StopPlayingAudio();
        }

        /// <summary>
        /// 停止播放声音
        /// </summary>
        public void StopPlayingAudio()
        {
            // 停止播放的时候也需要停止声音
            foreach (var animation in this.Animations.Where(a => a.Audio != null))
            {
                // Every animation in the sequence that has audio is stopped, whether or not it is
                // in a running group.
                animation.Stop();
            }
        }

        /// <summary>
        /// 引发 <see cref="ProgressChanged"/> 事件。
        /// </summary>
        /// <param name="args">事件数据。</param>
        private void RaiseProgressChanged(ProgressingEventArgs args)
        {
            this.ProgressChanged?.Invoke(this, args);
        }

        #endregion
    }
}
