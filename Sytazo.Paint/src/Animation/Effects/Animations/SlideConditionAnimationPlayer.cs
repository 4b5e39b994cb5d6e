using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// Plays only the slide animations that have a trigger source, grouped into steps that start
/// together and run one after another.
/// </summary>
public class SlideConditionAnimationPlayer : ISlideAnimationPlayer
{

    /// <summary>
    /// The animations picked by the last Play call, in slide order; the index below counts into
    /// this list.
    /// </summary>
    private List<IAnimation> _prevPlayingAnimations;
    /// <summary>
    /// Starts at -1 so the first animation started raises it to 0; ExitPlaying resets the first
    /// this-many-plus-one animations of the last batch.
    /// </summary>
    private int _currentPlayingIndex = -1;

    /// <summary>
    /// Animations that have raised Completed; Play uses it to decide whether a batch restarts from
    /// the beginning.
    /// </summary>
    private readonly List<IAnimation> _completedAnimations = new List<IAnimation>();
    /// <summary>
    /// Queue of steps: the first step is playing, and the next one starts only when every animation
    /// in it has completed.
    /// </summary>
    private readonly List<List<IAnimation>> _waitingPlayingAnimations = new List<List<IAnimation>>();

    /// <summary>
    /// Get the slide of current <see cref="SlideConditionAnimationPlayer"/>.
    /// </summary>
    public Slide Slide { get; private set; }

    /// <summary>
    /// The animations of the slide that have a trigger source.
    /// </summary>
    private List<IAnimation> _animates;

    /// <summary>
    /// Get whether the current player is playing any animation.
    /// </summary>
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Occurs when the player stops playing the animation.
    /// </summary>
    public event EventHandler PlayingCompleted;

    /// <summary>
    /// Occurs when an animation play completed.
    /// </summary>
    public event Action<IAnimation> AnimationCompleted;

    /// <summary>
    /// Occurs when an animation back to prepare from play.
    /// </summary>
    public event Action<IAnimation> AnimationBackToPrepareFromPlay;

    public SlideConditionAnimationPlayer(Slide slide)
    {
        Initialize(slide);
    }

    /// <summary>
    /// Play animations with conditions.
    /// </summary>
    /// <param name="condition"></param>
    /// <returns></returns>
    public bool Play(Predicate<IAnimation> condition)
    {
        // Stop playing animations directly.
        StopPlayingAnimations();

        // The current animations batch.
        _prevPlayingAnimations = _animates.Where(x => condition(x)).ToList();

        // If every animation in the batch has already played, the batch is reset so the trigger
        // replays it from the start. This is also true for an empty batch.
        if (_prevPlayingAnimations.All(x => _completedAnimations.Contains(x)))
        {
            _prevPlayingAnimations.ForEach(x => _completedAnimations.Remove(x));

            // Condition trigger from left to right fade away and first, last down a layer from a layer.
            for (int i = _prevPlayingAnimations.Count - 1; i >= 0; i--)
            {
                // Reset runs from last to first so that where one element has several animations,
                // its state ends as the first animation leaves it.
                IAnimation item = _prevPlayingAnimations[i];

                var owner = item.Owner;

                (item as IAnimationState)?.BackToPreparingState();
                AnimationBackToPrepareFromPlay?.Invoke(item);

                // A show animation must start hidden and anything else starts visible, to match
                // the state before it first played.
                owner.Visibility = item.GetAnimationType() == AnimationCategory.Appearance ? Visibility.Hidden : Visibility.Visible;
            }
        }

        // Clear the cached animations.
        _waitingPlayingAnimations.Clear();

        // An empty batch returns false here, and the step queue was cleared above.
        if (_prevPlayingAnimations.Any())
        {
            // Get the first non-completed animation index.
            _currentPlayingIndex = _prevPlayingAnimations.FirstIndexOf(x => !_completedAnimations.Contains(x));

            // Cache the next playing list of the animations.
            GetNextPlayingList(_waitingPlayingAnimations, _currentPlayingIndex);

            // Get the current needs to playing animations with first list of waiting animations.
            var currentPlayingList = _waitingPlayingAnimations.FirstOrDefault();

            // No animation to play.
            if (currentPlayingList == null || !currentPlayingList.Any()) return false;

            // Play current animation list.
            PlayAnimations(currentPlayingList.ToArray());

            // Play animations successful.
            return true;
        }

        // Nothing matched the condition.
        return false;
    }

    /// <summary>
    /// Puts every triggered animation back into its start state before playback, then restores how
    /// completed animations left their owners.
    /// </summary>
    public void PreparePlaying()
    {
        // Runs from last to first so that the first animation of an element sets its final
        // visibility and hit-test state.
        for (int i = _animates.Count - 1; i >= 0; i--)
        {
            IAnimation animate = _animates[i];
            var owner = animate.Owner;

            bool isShow = animate.GetAnimationType() == AnimationCategory.Appearance;

            // Disable hit test and hide or show animate element.
            owner.IsHitTestVisible = !isShow;

            if (owner is Element element)
            {
                // Only an element whose animations are all triggered is hidden here; one that also
                // has untriggered animations keeps its visibility.
                if (element.GetAnimations().All(o => o.HasTriggerSource()))
                {
                    // "Appear" animate need hide it between preparing state and first play state.
                    owner.Visibility = isShow ? Visibility.Hidden : Visibility.Visible;
                }
            }

            // Set the `IsHideOwnerInBeginTime` property.
            animate.IsHideOwnerInBeginTime = isShow;
            (animate as IAnimationState)?.BackToPreparingState();
        }

        #region Independent animates

        // Completed animations keep their end result: after a hide the owner stays hidden and
        // cannot be hit, otherwise it stays shown.
        foreach (var animate in _completedAnimations)
        {
            var owner = animate.Owner;

            bool isHide = animate.GetAnimationType() == AnimationCategory.Disappearance;

            owner.IsHitTestVisible = !isHide;
            owner.Visibility = isHide ? Visibility.Hidden : Visibility.Visible;
        }

        #endregion

        IsPlaying = true;
    }

    public void StopPlaying()
    {
        StopPlayingAnimations();
    }

    /// <summary>
    /// Stops playback, unhooks every handler, and makes every owner visible and hit-testable again.
    /// </summary>
    public void ExitPlaying()
    {
        StopPlayingAnimations();

        foreach (var animate in _animates)
        {
            animate.Completed -= OnAnimationCompleted;
            animate.Owner.IsHitTestVisible = true;
            animate.Owner.Visibility = Visibility.Visible;
        }

        // Resets only animations of the last batch up to the last index started.
        for (int i = 0; i <= _currentPlayingIndex && i < _prevPlayingAnimations.Count; i++)
        {
            var animate = _prevPlayingAnimations[i];

            (animate as IAnimationState)?.BackToPreparingState();
            AnimationBackToPrepareFromPlay?.Invoke(animate);
        }

        // Mark the animator is not playing any animation.
        IsPlaying = false;

        OnPlayingCompleted();
    }

    private void Initialize(Slide slide)
    {
        Slide = slide;

        _animates = Slide.GetAnimations().Where(x => x.HasTriggerSource()).ToList();
    }

    /// <summary>
    /// Fills the step queue from index onward. Each step is a list of animations that start
    /// together.
    /// </summary>
    private void GetNextPlayingList(ICollection<List<IAnimation>> list, int index)
    {
        // All animations to play.
        if (index >= _prevPlayingAnimations.Count) return;

        // Current animation.
        var animation = _prevPlayingAnimations[index];
        // A trigger not covered here ends the walk, so later animations of the batch are not
        // queued.
        switch (animation.GetTrigger())
        {
            // A click-trigger animation starts a step only when the queue is empty, so a second
            // one ends the walk and waits for the next Play.
            case AnimationTrigger.Click:
                if (list.LastOrDefault() == null)
                {
                    list.Add(new List<IAnimation>() { animation });

                    // Cache next level animate.
                    GetNextPlayingList(list, ++index);
                }

                return;
            // An animation triggered after the previous item joins the last step, or starts the
            // first step if none exists.
            case AnimationTrigger.Before:
                if (list.LastOrDefault() == null)
                {
                    list.Add(new List<IAnimation>() { animation });
                }
                else
                {
                    list.LastOrDefault()!.Add(animation);
                }

                // Cache next level animate.
                GetNextPlayingList(list, ++index);
                return;
            // An After animation always opens a new step and starts after the one before it.
            case AnimationTrigger.After:
                list.Add(new List<IAnimation>() { animation });

                // Cache next level animate.
                GetNextPlayingList(list, ++index);
                return;
        }
    }

    private void PlayAnimation(IAnimation animation)
    {
        // Removing the handler before adding it keeps a replayed animation from raising the
        // handler twice.
        animation.Completed -= OnAnimationCompleted;
        animation.Completed += OnAnimationCompleted;

        // Prevent mouse events from messing up animations.
        animation.Owner.IsHitTestVisible = false;

        // Made visible before Begin so a show effect that was hidden can be seen as it runs.
        animation.Owner.Visibility = Visibility.Visible;

        if (animation.Owner is Element element)
        {
            // Cancel the select of the animate element.
            Slide.AppendUnselect(element);

            // "Appear" animate need hide it between preparing state and first play state.
            if (animation.GetAnimationType() == AnimationCategory.Appearance)
            {
                // Fix temp: Show animation prevent to play.
                element.ReloadElement();
            }
        }

        animation.Begin();
    }

    private void PlayAnimations(IEnumerable<IAnimation> animations)
    {
        foreach (var animation in animations)
        {
            // Counts every animation started, so the index keeps moving across steps.
            _currentPlayingIndex++;

            // Play.
            PlayAnimation(animation);
        }
    }

    private void StopPlayingAnimations()
    {
        var animations = _waitingPlayingAnimations.SelectMany(list => list).ToArray();
        foreach (var item in animations)
            item.Stop();

        StopPlayingAudio();
    }


    /// <summary>
    /// Stop the playing audio.
    /// </summary>
    public void StopPlayingAudio()
    {
        foreach (var item in _animates.Where(a => a.Audio != null))
            item.Stop();
    }

    /// <summary>
    /// Trigger event.<see cref="PlayingCompleted"/>
    /// </summary>
    private void OnPlayingCompleted()
    {
        PlayingCompleted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Records the animation as completed, applies its end state, and starts the next step once the
    /// current one is empty.
    /// </summary>
    private void OnAnimationCompleted(object sender, EventArgs e)
    {
        if (sender is not IAnimation animation) return;

        _completedAnimations.Add(animation);

        // The animation is end played, don't need to back state to preparing.
        switch (animation.GetAnimationType())
        {
            case AnimationCategory.Disappearance:
                animation.Owner.Visibility = Visibility.Hidden;
                break;
            default:
                (animation as IAnimationState)?.GoToPlayedState();
                animation.Owner.IsHitTestVisible = true;
                break;
        }

        AnimationCompleted?.Invoke(animation);

        // Handler removed so a later replay adds it only once.
        animation.Completed -= OnAnimationCompleted;

        // Remove from waiting list.
        var waitingList = _waitingPlayingAnimations.FirstOrDefault(list => list.Contains(animation));
        if (waitingList != null)
        {
            // Remove finished current animation.
            waitingList.Remove(animation);

            // Checking whether this level to play animation is finished or not.
            if (waitingList.Any()) return;

            // Remove from waiting list.
            _waitingPlayingAnimations.Remove(waitingList);
        }

        // Try to play next level animations.
        var nextWaitingList = _waitingPlayingAnimations.FirstOrDefault();
        // No step remains, so the batch is over.
        if (nextWaitingList == null || !nextWaitingList.Any()) return;

        PlayAnimations(nextWaitingList.ToArray());
    }

}
