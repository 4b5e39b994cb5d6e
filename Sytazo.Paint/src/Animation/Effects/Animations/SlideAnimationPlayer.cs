/*
 * Plays a slide's animations one click step at a time, keeping the slide's animations that have no
 * trigger source in slide order and a cursor, currentIndex, at the last one started or forced to
 * its played state. PlayNext splits the next click step into groups with GetNextPlayingList,
 * stores them in playingAnimations and starts the first group. Each animation's Completed handler
 * then removes it from its group and, once that group is empty, starts the next one. PlayPrevious,
 * GoToPlayedState and PreparePlaying move the cursor or restore element looks directly, without
 * running animations. InternalExitPlaying makes every element visible, resets the played
 * animations, clears IsPlaying and raises PlayingCompleted.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public class SlideAnimationPlayer : ISlideAnimationPlayer
    {
        /// <summary>
        /// Index into animations of the last animation started or played, with -1 meaning none yet.
        /// PlayAnimations advances it by one per started animation, PlayPrevious moves it back, and
        /// InternalExitPlaying sets it to -1 again.
        /// </summary>
        private int currentIndex = -1;

        /// <summary>
        /// The positions counted by currentIndex refer to this list. Initialzie fills it, and
        /// GoToPlayedState refills it from the slide when not playing.
        /// </summary>
        private List<IAnimation> animations;

        /// <summary>
        /// The groups of the current click step that are still waiting or running, in run order.
        /// The first group is the one playing, and OnAnimationCompleted removes finished animations
        /// and drops groups once they are empty.
        /// </summary>
        private readonly List<List<IAnimation>> playingAnimations = new List<List<IAnimation>>();

        #region Slide

        public bool IsPlaying
        {
            get => _IsPlaying;
            protected set => _IsPlaying = value;
        }

        private bool _IsPlaying;

        public int CurrentIndex
        {
            get => currentIndex;
        }

        /// <summary>
        /// Reports 0 until PreparePlaying or GoToPlayedState sets IsPlaying, and again after
        /// InternalExitPlaying clears it.
        /// </summary>
        public int TotalCount
        {
            get
            {
                if (!IsPlaying)
                {
                    return 0;
                }
                return animations.Count;
            }
        }

        public Framework.Slide Slide
        {
            get => _Slide;
            private set => _Slide = value;
        }

        private Framework.Slide _Slide;

        public IList<Framework.Animations.IAnimation> Animations
        {
            get => animations;
        }

        /// <summary>
        /// While true, PlayAnimation hands each played Element to Slide.AppendUnselect. The
        /// constructor switches it on.
        /// </summary>
        protected bool IsPlayingUnselect
        {
            get => _IsPlayingUnselect;
            set => _IsPlayingUnselect = value;
        }

        private bool _IsPlayingUnselect;

        #endregion

        #region Event

        public event EventHandler PlayingCompleted;

        /// <summary>
        /// PlayAnimations raises this once per started group, with the animations it just began.
        /// </summary>
        public EventHandler<ProgressingEventArgs> ProgressChanged;

        /// <summary>
        /// Raised from OnAnimationCompleted after the owner's visibility and hit testing are
        /// updated, and before the next group is started.
        /// </summary>
        public event Action<IAnimation> AnimationCompleted;

        /// <summary>
        /// Raised for each animation that PlayPrevious or InternalExitPlaying puts back into its
        /// preparing state.
        /// </summary>
        public event Action<IAnimation> AnimationBackToPrepareFromPlay;

        #endregion

        public SlideAnimationPlayer(Framework.Slide slide)
        {
            if (slide == null) throw new ArgumentNullException(nameof(slide));

            // Builds the animation list here, so PlayNext and the other members have a list before
            // any other call.
            Initialzie(slide);
            IsPlayingUnselect = true;
        }

        #region Method

        /// <summary>
        /// Resets every element to its pre-animation look. Elements with an Appearance animation start
        /// hidden and ignore hits, and all others start visible. If a position is already set, the
        /// elements are then replayed up to currentIndex so that resuming keeps the earlier
        /// progress.
        /// </summary>
        public virtual void PreparePlaying()
        {
            // Walking backward means an element's earliest animation sets its starting look last
            // and so wins. For example, with Appearance at index 0 and Disappearance at index 3 on
            // the same element, index 3 makes it visible, then index 0 hides it, so it starts
            // hidden.
            for (int i = animations.Count - 1; i >= 0; i--)
            {
                Framework.Animations.IAnimation animation = animations[i];
                UIElement element = animations[i].Owner;
                bool disappear = animation.GetAnimationType() == AnimationCategory.Appearance;
                element.IsHitTestVisible = !disappear;
                element.Visibility = disappear ? Visibility.Hidden : Visibility.Visible;
                animation.IsHideOwnerInBeginTime = disappear;

                // 复位状态
                if (animation is Framework.Animations.IAnimationState animationState)
                {
                    animationState.BackToPreparingState();
                }
            }

            if (currentIndex >= 0)
            {
                // 谨慎选择在什么状态的时候调用这个，在暂停重启的时候还是需要重载该部分内容
                GoToPlayedState(currentIndex);
            }
            
            IsPlaying = true;
        }

        public virtual void GoToAllPlayedState()
        {
            GoToPlayedState(animations.Count - 1);
        }

        public virtual void GoToPlayedState(int index)
        {
            // An out-of-range index changes nothing, currentIndex included. On an empty list
            // GoToAllPlayedState passes -1 and does nothing.
            if (index < 0 || index >= animations.Count) return;

            // On first use, this reloads the list from the slide.
            if (!IsPlaying)
            {
                // 确保播放前元素的动画是初始化状态
                animations = Slide.GetAnimations().Where(x => !x.HasTriggerSource()).ToList();
                IsPlaying = true;
            }

            // Replays from index 0 every time, so an element with several animations ends with the
            // look of its last animation at or before index. Animations that are neither
            // Appearance nor Disappearance only receive their played state.
            for (int i = 0; i <= index; i++)
            {
                IAnimation animation = animations[i];
                UIElement element = animation.Owner;

                if (animation is IAnimationState animationState) animationState.GoToPlayedState();

                switch (animation.GetAnimationType())
                {
                    case AnimationCategory.Appearance:
                        element.IsHitTestVisible = true;
                        element.Visibility = Visibility.Visible;
                        break;
                    case AnimationCategory.Disappearance:
                        element.IsHitTestVisible = false;
                        element.Visibility = Visibility.Hidden;
                        break;
                }
            }

            currentIndex = index;
        }

        public virtual void StopPlaying() => StopPlayingAnimations();

        public virtual void ExitPlaying() => InternalExitPlaying();

        public virtual bool PlayNext()
        {
            StopPlayingAnimations();
            
            // Skips forward past animations whose owner is no longer in Slide.Elements and counts
            // them as played. For example, from -1 with animations[0]'s owner removed and
            // animations[1]'s present, currentIndex becomes 0 and the step starts at 1.
            while (currentIndex < animations.Count - 1)
            {
                if (Slide.Elements.Contains(Animations[currentIndex + 1].Owner))
                {
                    break;
                }
                currentIndex++;
            }

            // Returns false when the cursor already sits on the last animation, so nothing is
            // started.
            if (currentIndex >= animations.Count - 1) return false;

            // Drops the groups left from a step that StopPlayingAnimations has just stopped.
            playingAnimations.Clear();
            int nextIndex = currentIndex + 1;
            GetNextPlayingList(playingAnimations, nextIndex);
            var list = playingAnimations.FirstOrDefault();

            if (list == null || !list.Any()) return false;

            // Only the first group starts here. OnAnimationCompleted starts the groups after it as
            // each one finishes.
            PlayAnimations(list);

            return true;
        }

        /// <summary>
        /// Looks back from playingIndex for an animation whose owner is still on the slide and
        /// returns true if it finds one. It only reads state and leaves currentIndex unchanged.
        /// </summary>
        public virtual bool CanPlayPrevious(int playingIndex)
        {
            for (; playingIndex >= 0; playingIndex--)
            {
                if (Slide.Elements.Contains(Animations[playingIndex].Owner))
                {
                    break;
                }
            }

            return playingIndex >= 0;
        }

        public virtual bool PlayPrevious()
        {
            StopPlayingAnimations();
            
            // Same owner check as in PlayNext, but it starts at currentIndex itself, because
            // currentIndex points at the last played animation rather than the next one.
            while (currentIndex >= 0)
            {
                if (Slide.Elements.Contains(Animations[currentIndex].Owner)) break;
                currentIndex--;
            }

            if (currentIndex < 0) return false;

            var lastAnimations = new List<IAnimation>();
            GetLastPlayedAnimations(lastAnimations, currentIndex);
            if (!lastAnimations.Any()) return false;

            foreach (var ani in lastAnimations)
            {
                // 复位状态
                if (ani is Framework.Animations.IAnimationState animationState)
                {
                    animationState.BackToPreparingState();
                }
                AnimationBackToPrepareFromPlay?.Invoke(ani);
                // Appearance owners are hidden again and the rest are shown, which is the starting
                // look PreparePlaying gives them.
                if (ani.GetAnimationType() == AnimationCategory.Appearance)
                {
                    ani.Owner.Visibility = Visibility.Hidden;
                    ani.Owner.IsHitTestVisible = false;
                }
                else
                {
                    ani.Owner.Visibility = Visibility.Visible;
                    ani.Owner.IsHitTestVisible = true;
                }

                // Each undone animation moves the cursor back one. For example, a step at indexes
                // 3 to 5 that opens with a Click at 3 takes currentIndex from 5 to 2.
                currentIndex--;
                Slide.AppendUnselect((Element)ani.Owner);
            }

            return true;
        }

        /// <summary>
        /// Returns true when no groups remain, which means the step is over. It returns false while
        /// the current group still has running animations or after it starts the next group.
        /// Animation_Completed discards the result.
        /// </summary>
        protected virtual bool OnAnimationCompleted(IAnimation animation)
        {
            AnimationCategory animationType = animation.GetAnimationType();
            // A finished Disappearance hides its owner and leaves it unclickable. Any other kind is
            // set to its played state and becomes clickable again, since PlayAnimation had turned
            // hit testing off while it ran.
            if (animationType == AnimationCategory.Disappearance)
            {
                animation.Owner.Visibility = Visibility.Hidden;
            }
            else
            {
                if (animation is Framework.Animations.IAnimationState animationState) animationState.GoToPlayedState();
                animation.Owner.IsHitTestVisible = true;
            }

            AnimationCompleted?.Invoke(animation);
            // Balances the subscription that PlayAnimation adds before each Begin.
            animation.Completed -= Animation_Completed;

            List<IAnimation> list = playingAnimations.FirstOrDefault(list => list.Contains(animation));
            if (list != null)
            {
                list.Remove(animation);
                // Other animations of the same group are still running, so the next group waits.
                // For example, in group [a0,a1], a0 finishing leaves a1 and the method returns
                // false.
                if (list.Any()) return false;
                playingAnimations.Remove(list);
            }

            var nextList = playingAnimations.FirstOrDefault();
            if (nextList == null || !nextList.Any())
            {
                return true;
            }

            // Once its group is removed, the next group is first in line, and this is how After
            // groups run one after another.
            PlayAnimations(nextList);
            return false;
        }

        protected void InternalExitPlaying(int millisecondsToWait = 0)
        {
            StopPlayingAnimations();

            // Blocks the calling thread before the reset. ExitPlaying passes 0, so it does not
            // wait.
            if (millisecondsToWait > 0)
            {
                Thread.Sleep(millisecondsToWait);
            }

            // Every owner becomes visible and clickable and loses the completion handler, whether
            // or not it has played.
            foreach (var ani in animations)
            {
                ani.Completed -= Animation_Completed;
                ani.Owner.IsHitTestVisible = true;
                ani.Owner.Visibility = Visibility.Visible;
            }

            // Only animations up to currentIndex have left the preparing state, so only those are
            // reset and reported. When currentIndex is -1 the loop does not run.
            var length = currentIndex;
            for (int i = length; i >= 0; i--)
            {
                IAnimation animation = animations[i];
                
                // 复位状态
                if (animation is Framework.Animations.IAnimationState animationState)
                {
                    animationState.BackToPreparingState();
                }
                
                AnimationBackToPrepareFromPlay?.Invoke(animation);
            }

            currentIndex = -1;
            // Once IsPlaying is false, TotalCount returns 0 and the next GoToPlayedState reloads
            // the list from the slide.
            IsPlaying = false;
            OnPlayingCompleted();
        }

        protected void OnPlayingCompleted()
        {
            PlayingCompleted?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Parsing

        private void Initialzie(Framework.Slide slide)
        {
            Slide = slide;
            // Animations with a trigger source are left out, so they get no position in the click
            // sequence.
            animations = Slide.GetAnimations().Where(x => !x.HasTriggerSource()).ToList();
        }

        /// <summary>
        /// 播放动画后调用
        /// </summary>
        private void Animation_Completed(object sender, EventArgs e)
        {
            // 直接转换类型而不是用 as，因为外部去看的时候太麻烦了，而且强制转换会崩，容易发现错误
            OnAnimationCompleted((IAnimation)sender);
        }

        #region Calc

        /// <summary>
        /// Splits the animations from index onward into groups that run one after another. The walk
        /// stops at the second Click trigger, so a call returns at most one click's worth. For
        /// Click, Before, After, Before it returns [[a0,a1],[a2,a3]]. A
        /// leading Before or After opens its own group. A trigger value that matches
        /// no case ends the walk.
        /// </summary>
        private void GetNextPlayingList(ICollection<List<IAnimation>> list, int index)
        {
            // Ends the recursion past the end of the list.
            if (index >= animations.Count) return;
            IAnimation animation = animations[index];
            AnimationTrigger trigger = animation.GetTrigger();
            var last = list.LastOrDefault();

            switch (trigger)
            {
                // A Click only opens the first group. A Click met after a group exists belongs to
                // the next step and is not added.
                case AnimationTrigger.Click:
                    // 如果有，就需要立即返回
                    if (last == null)
                    {
                        list.Add(new List<IAnimation>() { animation });
                        // 不够的话就一直往下寻找，直到有为止
                        GetNextPlayingList(list, ++index);
                        break;
                    }
                    return;
                case AnimationTrigger.Before:
                    // A Before joins the current group, so it starts together with the animations
                    // already in it.
                    if (last == null)
                    {
                        list.Add(new List<IAnimation>() { animation });
                    }
                    else
                    {
                        last.Add(animation);
                    }
                    GetNextPlayingList(list, ++index);
                    break;
                case AnimationTrigger.After:
                    // An After always opens a new group, which starts only when the group before
                    // it has finished.
                    list.Add(new List<IAnimation>() { animation });
                    GetNextPlayingList(list, ++index);
                    break;
            }
        }

        /// <summary>
        /// Walks back from index and collects the animations of the last played step, newest first.
        /// It stops after adding a Click animation or when index drops below zero, so a leading
        /// chain with no Click returns everything down to index 0.
        /// </summary>
        private void GetLastPlayedAnimations(ICollection<IAnimation> animations, int index)
        {
            // The bounds check also ends the backward walk once index passes 0.
            if (index < 0 || index >= this.animations.Count) return;
            IAnimation animation = this.animations[index];
            AnimationTrigger trigger = animation.GetTrigger();
            switch (trigger)
            {
                case AnimationTrigger.Click:
                    animations.Add(animation);
                    return;
                case AnimationTrigger.Before:
                case AnimationTrigger.After:
                    animations.Add(animation);
                    GetLastPlayedAnimations(animations, --index);
                    return;
            }
        }

        private void PlayAnimations([NotNull] List<IAnimation> animations)
        {
            if (animations == null) throw new ArgumentNullException(nameof(animations));

            // Sorting changes only the order of the Begin calls. currentIndex still moves by the
            // group's size. For example, a two-animation group started from 0 leaves it at 2.
            animations = OrderAnimationByDuration(animations);

            var list = new List<IAnimation>();
            foreach (var ani in animations)
            {
                currentIndex++;
                list.Add(ani);
                PlayAnimation(ani);
            }

            // 更新资源
            RaiseProgressChanged(new ProgressingEventArgs(list));
        }

        private List<IAnimation> OrderAnimationByDuration([NotNull] List<IAnimation> animations)
        {
            if (animations == null) throw new ArgumentNullException(nameof(animations));
            
            // Longest duration first, so durations 1s, 3s, 2s start as 3s, 2s, 1s.
            // OrderByDescending is stable, so equal durations keep their list order. An empty list
            // is returned as it is.
            return animations.Count == 0 ? animations : animations.OrderByDescending(x => x.Duration).ToList();
        }

        private void PlayAnimation(IAnimation animation)
        {
            // Removing before adding keeps a single subscription even when an animation is
            // replayed, so its completion is handled once.
            animation.Completed -= Animation_Completed;
            animation.Completed += Animation_Completed;
            // The owner ignores hits while it plays, and it is made visible first so that an
            // Appearance animation can be seen from its first frame.
            animation.Owner.IsHitTestVisible = false;
            animation.Owner.Visibility = Visibility.Visible;

            // Only Element owners are passed to AppendUnselect and reloaded. Other UIElement
            // owners only get the visibility changes and Begin.
            var element = animation.Owner as Element;

            if (element != null)
            {
                if (IsPlayingUnselect)
                {
                    Slide.AppendUnselect(element);
                }

                // 重载
                if (animation.GetAnimationType() == AnimationCategory.Appearance)
                {
                    element.ReloadElement(ReloadMode.All);
                }
            }

            animation.Begin();
        }

        private void StopPlayingAnimations()
        {
            // Stops each animation in every waiting or running group, then the audio ones. The
            // groups themselves stay until PlayNext clears them.
            foreach (var ani in playingAnimations.SelectMany(list => list).ToArray())
            {
                ani.Stop();
            }
            // 在中途退出播放的时候也要停止音频
            StopPlayingAudio();
        }

        /// <summary>
        ///  停止正在实时播放的音频，因为可能既在播放同时也截取了该同时播放动画
        ///  当该部分情况的时候，需要强制去停止实时播放的音频，不然多个音频会让人觉得很怪
        /// </summary>
        public void StopPlayingAudio()
        {
            // Covers every animation in the list that has audio, not only those in
            // playingAnimations.
            foreach (var item in Animations.Where(a => a.Audio != null))
            {
                item.Stop();
            }
        }

        #endregion

        private void RaiseProgressChanged(ProgressingEventArgs args)
        {
            ProgressChanged?.Invoke(this, args);
        }
        

        #endregion
    }
}
