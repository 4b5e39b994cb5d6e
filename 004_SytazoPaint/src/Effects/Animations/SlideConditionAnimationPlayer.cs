/*
 * Plays a slide's triggered animations in groups chosen by a caller's condition. Play picks the
 * matching animations, rewinds them if all have already played, and splits the unplayed ones into
 * a queue of groups: Before joins the current group, After starts a new one, and a second Click
 * ends the queue. The first group starts at once, and OnAnimationCompleted records each finish and
 * starts the next group when the current one empties. PreparePlaying and ExitPlaying set owner
 * visibility and hit testing before and after a run.
 */
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Effects.Animations
{
    public class SlideConditionAnimationPlayer : ISlideAnimationPlayer
    {
        #region ISlideAnimationPlayer Members

        public Slide Slide { get; private set; }

        public bool IsPlaying { get; private set; }

        public event EventHandler PlayingCompleted;

        public event Action<IAnimation> AnimationCompleted;

        /// <summary>
        /// Index into _satisfiedAnimations: Play sets it to the first unplayed match,
        /// PlayAnimations adds one per animation started, and ExitPlaying rewinds entries up to it.
        /// </summary>
        private int _playingIndex = -1;

        /// <summary>
        /// Animations whose Completed has fired; Play uses it to skip finished ones and to decide
        /// when to rewind.
        /// </summary>
        private readonly List<IAnimation> _playedList = new List<IAnimation>();

        /// <summary>
        /// Slide animations that have a trigger source, fixed at construction.
        /// </summary>
        private List<IAnimation> _allAnimations;

        /// <summary>
        /// Matches of the condition given to the latest Play, in slide order.
        /// </summary>
        private List<IAnimation> _satisfiedAnimations;

        /// <summary>
        /// Queue of groups: the first group is the one running, and each later group starts when
        /// the group before it empties.
        /// </summary>
        private readonly List<List<IAnimation>> _playingList = new List<List<IAnimation>>();

        #region Constructors

        public SlideConditionAnimationPlayer(Slide slide)
        {
            Initialize(slide);
        }

        #endregion Constructors

        #region Public methods

        public bool Play(Predicate<IAnimation> condition)
        {
            // Anything still running from an earlier Play is stopped before the queue is rebuilt.
            StopPlayingAnimations();

            _satisfiedAnimations = _allAnimations.Where(x => condition(x)).ToList();

            // When every match has already played, the matches are rewound so the same trigger
            // plays them again; All is also true when nothing matches, which leaves nothing to
            // rewind.
            if (_satisfiedAnimations.All(x => _playedList.Contains(x)))
            {
                _satisfiedAnimations.ForEach(x => _playedList.Remove(x));
                // Going backwards means the lowest-index animation on a shared owner sets its
                // visibility last.
                for (int i = _satisfiedAnimations.Count - 1; i >= 0; i--)
                {
                    var animation = _satisfiedAnimations[i];
                    var owner = animation.Owner;
                    (animation as IAnimationState)?.BackToPreparingState();
                    // Appearance owners are hidden until their entry plays; the other owners stay
                    // visible.
                    owner.Visibility = animation.GetAnimationType() == AnimationCategory.Appearance
                        ? Visibility.Hidden
                        : Visibility.Visible;
                }
            }

            _playingList.Clear();
            if (_satisfiedAnimations.Any())
            {
                // Starts from the first match that is not yet played.
                _playingIndex = _satisfiedAnimations.FirstIndexOf(x => !_playedList.Contains(x));
                GetNextPlayingList(_playingList, _playingIndex);
                var playingList = _playingList.FirstOrDefault();
                // An empty queue, for example when the start index is past the end, means nothing
                // plays and false is returned.
                if (playingList == null || !playingList.Any())
                {
                    return false;
                }
                PlayAnimations(playingList.ToArray());
                return true;
            }
            return false;
        }

        public void PreparePlaying()
        {
            // Every owner is reset: appearance owners are hidden and not hit-testable, the rest
            // are visible and hit-testable; going backwards lets the lowest-index animation on a
            // shared owner win.
            for (int i = _allAnimations.Count - 1; i >= 0; i--)
            {
                var animation = _allAnimations[i];
                var owner = animation.Owner;
                var isAppearance = animation.GetAnimationType() == AnimationCategory.Appearance;
                owner.IsHitTestVisible = !isAppearance;
                owner.Visibility = isAppearance ? Visibility.Hidden : Visibility.Visible;
                (animation as IAnimationState)?.BackToPreparingState();
            }
            // Finished animations then override that: owners of played Disappearance animations
            // are hidden and not hit-testable, and all other played owners are visible and
            // hit-testable.
            foreach (var animation in _playedList)
            {
                var owner = animation.Owner;
                var isAppearance = animation.GetAnimationType() == AnimationCategory.Disappearance;
                owner.IsHitTestVisible = !isAppearance;
                owner.Visibility = isAppearance ? Visibility.Hidden : Visibility.Visible;
            }
            // Set only here and cleared in ExitPlaying; Play does not check it.
            IsPlaying = true;
        }

        public void StopPlaying()
        {
            // Stops queued animations and all audio but keeps the queue and the played list,
            // unlike ExitPlaying.
            StopPlayingAnimations();
        }

        public void ExitPlaying()
        {
            StopPlayingAnimations();
            // Unhooks completion and makes every owner visible and hit-testable again, whatever
            // its category.
            foreach (var animation in _allAnimations)
            {
                animation.Completed -= OnAnimationCompleted;
                animation.Owner.IsHitTestVisible = true;
                animation.Owner.Visibility = Visibility.Visible;
            }
            // Rewinds matches from index 0 through _playingIndex, capped at the list size, so
            // animations started in the last Play return to their preparing state.
            for (int i = 0; i <= _playingIndex && i < _satisfiedAnimations.Count; i++)
            {
                (_satisfiedAnimations[i] as IAnimationState)?.BackToPreparingState();
            }
            IsPlaying = false;
            OnPlayingCompleted();
        }

        #endregion Public methods

        #region Private methods

        private void Initialize(Slide slide)
        {
            this.Slide = slide;
            // Only animations with a trigger source take part; the rest are never queued or reset
            // by this player.
            _allAnimations = Slide.GetAnimations().Where(x => x.HasTriggerSource()).ToList();
        }

        /// <summary>
        /// Walks the matches from index onward and builds groups in list; each step recurses once,
        /// so the depth grows with the number of matches walked. Example: triggers Click, Before,
        /// After, Click give [[A, B], [C]] and stop at the second Click.
        /// </summary>
        private void GetNextPlayingList(ICollection<List<IAnimation>> list, int index)
        {
            if (index >= _satisfiedAnimations.Count)
            {
                return;
            }
            var animation = _satisfiedAnimations[index];
            var trigger = animation.GetTrigger();

            var last = list.LastOrDefault();
            // A trigger other than these three cases ends the walk.
            switch (trigger)
            {
                case AnimationTrigger.Click:
                    // A Click only opens the first group; a later Click ends the build, so that
                    // animation waits for the next Play.
                    if (last == null)
                    {
                        list.Add(new List<IAnimation> { animation });
                        GetNextPlayingList(list, ++index);
                        break;
                    }
                    break;

                case AnimationTrigger.Before:
                    // Before joins the current group, so it starts together with that group's
                    // other members.
                    if (last == null)
                    {
                        list.Add(new List<IAnimation> { animation });
                    }
                    else
                    {
                        last.Add(animation);
                    }
                    GetNextPlayingList(list, ++index);
                    break;

                case AnimationTrigger.After:
                    // After opens a new group, which starts once the previous group has fully
                    // completed.
                    list.Add(new List<IAnimation> { animation });
                    GetNextPlayingList(list, ++index);
                    break;
            }
        }

        private void PlayAnimation(IAnimation animation)
        {
            // Removing before adding keeps exactly one subscription even when the animation is
            // played again.
            animation.Completed -= OnAnimationCompleted;
            animation.Completed += OnAnimationCompleted;
            // The owner is shown but not hit-testable while it plays; OnAnimationCompleted turns
            // hit testing back on for animations that are not Disappearance.
            animation.Owner.IsHitTestVisible = false;
            animation.Owner.Visibility = Visibility.Visible;
            // The owner must be an Element, or this cast throws.
            Slide.AppendUnselect((Element)animation.Owner);
            animation.Begin();
        }

        private void PlayAnimations(IEnumerable<IAnimation> animations)
        {
            foreach (var animation in animations)
            {
                // Counts one step of _playingIndex per animation started; callers pass an array
                // copy, so group removals in OnAnimationCompleted leave this loop's sequence
                // unchanged.
                _playingIndex++;
                PlayAnimation(animation);
            }
        }

        private void StopPlayingAnimations()
        {
            // Flattened into an array first so the loop does not walk the live groups while each
            // Stop runs.
            foreach (var animation in _playingList.SelectMany(list => list).ToArray())
            {
                animation.Stop();
            }
            StopPlayingAudio();
        }

        /// <summary>
        /// Stops every animation in the slide that has Audio, whether or not it is queued.
        /// </summary>
        public void StopPlayingAudio()
        {
            foreach (var animation in _allAnimations.Where(a => a.Audio != null))
            {
                animation.Stop();
            }
        }

        private void OnPlayingCompleted()
        {
            PlayingCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            var animation = sender as IAnimation;
            if (animation == null)
            {
                return;
            }
            // Recorded as played so Play skips it next time and PreparePlaying keeps its end
            // state.
            _playedList.Add(animation);
            // Disappearance owners end hidden; other owners move to their played state and accept
            // hit tests again.
            if (animation.GetAnimationType() == AnimationCategory.Disappearance)
            {
                animation.Owner.Visibility = Visibility.Hidden;
            }
            else
            {
                (animation as IAnimationState)?.GoToPlayedState();
                animation.Owner.IsHitTestVisible = true;
            }
            AnimationCompleted?.Invoke(animation);
            // Unhooked here; PlayAnimation hooks it again when the animation next plays.
            animation.Completed -= OnAnimationCompleted;
            // A group waits until its last member finishes. Example: with groups [A, B] and [C], A
            // finishing leaves [B] and returns; B finishing removes the empty group and starts C.
            var list = _playingList.FirstOrDefault(list1 => list1.Contains(animation));
            if (list != null)
            {
                list.Remove(animation);
                if (list.Any())
                {
                    return;
                }
                _playingList.Remove(list);
            }
            var nextPlayingList = _playingList.FirstOrDefault();
            if (nextPlayingList == null || !nextPlayingList.Any())
            {
                return;
            }
            PlayAnimations(nextPlayingList.ToArray());
        }

        #endregion Private methods

        #endregion ISlideAnimationPlayer Members
    }
}
