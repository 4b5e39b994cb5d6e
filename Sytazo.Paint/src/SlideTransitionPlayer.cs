/*
 * Plays the animated transition when a board moves from one slide to another. A snapshot of the
 * outgoing slide and one of the incoming slide are given to a TransitionEffect, which Creator
 * builds from a slide's transition key. That effect is set as the Effect of Host, or of the slide
 * itself, while a storyboard drives its Progress from 0 to 1, or from 1 to 0 when going backward.
 * The element's clip, cache mode and effect are recorded first and restored by Release when the
 * storyboard ends or is stopped. Completed is raised when no effect exists for the key, when the
 * duration is zero or less, when the storyboard ends, or, for an ISlideTransformer that started,
 * when that transformer reports completion.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Sytazo.Paint.Animation.Effects.Animations;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Media;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint
{
    public class SlideTransitionPlayer
    {
        public Board Owner { get; set; }

        public UIElement Host { get; set; }

        /// <summary>
        /// Maps a transition key to a new effect instance; a null result makes the player skip the
        /// animation and raise Completed at once.
        /// </summary>
        public Func<string, TransitionEffect> Creator { get; set; }

        public event EventHandler Completed;

        /// <summary>
        /// Read from the board's current slide on each access, so it follows whichever slide is
        /// current, not the one a running transition started on.
        /// </summary>
        public Duration Duration => SlideExtension.GetDuration(Owner.CurrentSlide);

        /// <summary>
        /// Both ratios stay within 0 to 1 and their sum never exceeds 1, as WPF timelines require;
        /// raising one trims the other. For example, with deceleration at 0.5, setting acceleration
        /// to 0.8 lowers deceleration to 0.2.
        /// </summary>
        public double AccelerationRatio
        {
            get => velocityRatioAcceleration;
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 1)
                {
                    value = 1;
                }

                // The previous pair already summed to at most 1, so the nested setter finds no
                // overflow and does not call back here.
                if (value + DecelerationRatio > 1)
                {
                    DecelerationRatio = 1 - value;
                }

                velocityRatioAcceleration = value;
            }
        }

        public double DecelerationRatio
        {
            get => velocityRatioDeceleration;
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 1)
                {
                    value = 1;
                }

                if (value + AccelerationRatio > 1)
                {
                    AccelerationRatio = 1 - value;
                }

                velocityRatioDeceleration = value;
            }
        }

        public SlideTransitionPlayer(Board owner)
            : this(owner, null)
        {
        }

        public SlideTransitionPlayer(Board owner, UIElement host)
        {
            Owner = owner;
            Host = host;
            // With 0.5 and 0.5 the animation speeds up over its first half and slows down over its
            // second half.
            AccelerationRatio = 0.5;
            DecelerationRatio = 0.5;

            var transitionFactory = new TransitionFactory();
            transitionFactory.RegisterDefaultTransitions();

            Creator = transitionFactory.CreateNewTransition;
        }

        /// <summary>
        /// 切换到当前幻灯片。
        /// </summary>
        public void FireCurrentTransitions()
        {
            FireCurrentTransitions(true);
        }

        /// <summary>
        /// Plays the transition into the board's current slide, using that slide's key and
        /// duration. With continues true and a slide before it in list order, that previous slide
        /// is snapshotted as the outgoing image; otherwise the effect gets no old image. Returns
        /// false, after raising Completed, when Creator yields no effect.
        /// </summary>
        public bool FireCurrentTransitions(bool continues)
        {
            if (Owner is null)
            {
                throw new InvalidOperationException("Owner is null");
            }

            if (Creator is null)
            {
                throw new InvalidOperationException("Creator is null");
            }

            var current = Owner.CurrentSlide;

            var transitionKey = SlideExtension.GetTransitionKey(current);
            var transition = Creator(transitionKey);
            if (transition is null)
            {
                OnCompleted();
                return false;
            }
            // Any running transition is stopped and its element state restored before new state is
            // recorded, so the saved values are the element's own and not the previous effect's.
            StopTransitions();

            Slide preSlide = null;
            ImageBrush oldImage = null;
            if (continues && Owner.Slides.CurrentIndex > 0)
            {
                preSlide = Owner.Slides[Owner.Slides.CurrentIndex - 1];
                oldImage = preSlide.UseReloadedElements(() => new ImageBrush(TakeSnap(preSlide)));
            }

            var duration = GetDuration(transition, Duration);

            FireTransition(preSlide, current, transition, duration, oldImage, false);
            return true;
        }

        private Duration GetDuration(TransitionEffect transitionEffect, Duration duration)
        {
            // Effects that also move slides through ISlideTransformer run for a fixed 0.8 s,
            // ignoring the slide's own duration.
            if (transitionEffect is ISlideTransformer)
            {
                return TimeSpan.FromSeconds(0.8d);
            }

            return duration;
        }

        /// <summary>
        /// 由一张幻灯片切换到指定幻灯片。
        /// </summary>
        public bool FireTransition(Slide oldSlide, Slide newSlide)
        {
            if (oldSlide is null)
            {
                throw new ArgumentNullException(nameof(oldSlide));
            }

            if (newSlide is null)
            {
                throw new ArgumentNullException(nameof(newSlide));
            }

            if (Owner is null)
            {
                throw new InvalidOperationException("Owner is null");
            }

            if (Creator is null)
            {
                throw new InvalidOperationException("Creator is null");
            }

            if (!Owner.Slides.Contains(oldSlide))
            {
                throw new ArgumentOutOfRangeException(nameof(oldSlide));
            }

            if (!Owner.Slides.Contains(newSlide))
            {
                throw new ArgumentOutOfRangeException(nameof(newSlide));
            }

            // Direction comes from list position: moving to an earlier slide is backward and
            // replays the outgoing slide's transition in reverse. For example, going from index 3
            // to 1 and from 1 to 3 both use slide 3's key and duration; equal indexes count as
            // forward.
            var oldIndex = Owner.Slides.IndexOf(oldSlide);
            var newIndex = Owner.Slides.IndexOf(newSlide);
            var backWard = oldIndex > newIndex;

            var transitionKey = backWard ? oldSlide.GetTransitionKey() : newSlide.GetTransitionKey();
            var transition = Creator(transitionKey);
            Duration duration = backWard ? oldSlide.GetDuration() : newSlide.GetDuration();
            duration = GetDuration(transition, duration);
            if (transition is null)
            {
                OnCompleted();
                return false;
            }
            StopTransitions();

            // Unlike FireCurrentTransitions, the outgoing slide is always snapshotted here,
            // because one is always given.
            var oldImage = oldSlide.UseReloadedElements(() => new ImageBrush(TakeSnap(oldSlide)));
            FireTransition(oldSlide, newSlide, transition, duration, oldImage, backWard);
            return true;
        }

        /// <summary>
        /// 停止正在进行的转场动画。
        /// </summary>
        public void StopTransition()
        {
            StopTransitions();
        }

        /// <summary>
        /// True while audio started by PlaySlideAnimationAudio is playing; it blocks a second start
        /// and tells StopSlideAnimationAudio that there is something to close, and the Ended
        /// handler clears it.
        /// </summary>
        private bool audioFinished;
        /// <summary>
        /// Created on first use from the default media proxy and then reused for later transitions.
        /// </summary>
        private IAudioMediaAdapter audioPlayer;
        private void PlaySlideAnimationAudio(Slide slide)
        {
            var extension = slide.GetTransition();
            if (extension.TransitionMediaSource == null || audioFinished)
            {
                return;
            }

            if (audioPlayer == null)
            {
                audioPlayer = AnimationMediaPlayerManager.GetDefualtMediaProxy().GetAudioMediaAdapter();

                // Without an adapter the transition runs silent, and because the field stays null,
                // creation is tried again on the next transition.
                if (audioPlayer == null)
                {
                    return;
                }
            }

            audioPlayer.Source = extension.TransitionMediaSource;
            audioPlayer.Ended += (sender, args) =>
            {
                audioPlayer.Close();
                audioFinished = false;
            };
            audioPlayer.Play();
            audioFinished = true;
        }

        private void StopSlideAnimationAudio()
        {
            if (audioPlayer == null || !audioFinished)
            {
                return;
            }

            audioPlayer.Close();
            audioFinished = false;
        }

        private void FireTransition(Slide old, Slide current, TransitionEffect transition, Duration duration, Brush oldImage, bool toReverse)
        {
            // A zero or negative duration skips the effect entirely and only raises Completed,
            // leaving the elements untouched.
            if (duration <= TimeSpan.Zero)
            {
                OnCompleted();
                return;
            }

            var animation = new DoubleAnimation(0, 1, duration)
            {
                AccelerationRatio = AccelerationRatio,  DecelerationRatio = DecelerationRatio
            };

            // The effect goes on Host when one is set, otherwise on the incoming slide; the clip
            // is always set on the incoming slide.
            var host = Host ?? current;

            // Each original value is saved together with the element it came from, so Release
            // restores the right element even if Host is changed meanwhile.
            oldSlideClipToBounds = new KeyValuePair<UIElement, bool>(current, current.ClipToBounds);
            oldSlideCacheMode = new KeyValuePair<UIElement, CacheMode>(host, host.CacheMode);
            oldSlideEffect = new KeyValuePair<UIElement, Effect>(host, host.Effect);
            current.ClipToBounds = true;
            host.CacheMode = new BitmapCache() { RenderAtScale = 1 };
            host.Effect = transition;

            Storyboard.SetTarget(animation, host);
            // The animation targets the Progress of whatever Effect holds, which at this point is
            // the transition just assigned.
            Storyboard.SetTargetProperty(animation, new PropertyPath("Effect.Progress"));
            // With FillBehavior.Stop, Progress does not hold its final value after the storyboard
            // ends.
            timeLine = new KeyValuePair<UIElement, Storyboard>(host, new Storyboard() { Children = new TimelineCollection() { animation }, FillBehavior = FillBehavior.Stop });

            var slideTransformer = transition as ISlideTransformer;
            var cansTransform = true;
            if (slideTransformer != null)
            {
                this.slideTransformer = slideTransformer;
                // Unsubscribing first keeps the handler attached only once when the same
                // transformer instance is used again.
                this.slideTransformer.Completed -= TransformerOnCompleted;
                this.slideTransformer.Completed += TransformerOnCompleted;
                slideTransformer.OldSlide = old;
                slideTransformer.NewSlide = current;
                // The transformer gets the duration in milliseconds plus a second argument of
                // 1500; a false return means it did not start, and the storyboard's completion
                // then raises Completed in its place.
                cansTransform = slideTransformer.StartTransform((int)duration.TimeSpan.TotalMilliseconds, 1500);
            }

            // Layout is updated so the incoming slide's snapshot reflects its current size and
            // content.
            current.UpdateLayout();
            // When reversing, the two snapshots trade places and Progress runs from 1 down to 0,
            // so the later slide's effect is played backward.
            if (toReverse)
            {
                animation.From = 1d;
                animation.To = 0d;
                transition.OldImage = new ImageBrush(TakeSnap(current));
                transition.Input = oldImage;
            }
            else
            {
                transition.OldImage = oldImage;
                transition.Input = new ImageBrush(TakeSnap(current));
            }

            // On completion the element state is restored first; Completed is raised here only
            // when no transformer took over.
            timeLine.Value.Value.Completed += (sender, args) =>
            {
                Release();
                if (slideTransformer == null || !cansTransform)
                {
                    OnCompleted();
                }
            };
            PlaySlideAnimationAudio(current);
            timeLine.Value.Value.Begin();
        }

        private void TransformerOnCompleted(object sender, EventArgs e)
        {
            OnCompleted();
        }

        private void StopTransitions()
        {
            // Stops the transformer, the storyboard and the audio and restores element state, but
            // does not raise Completed.
            if (slideTransformer != null)
            {
                slideTransformer.StopTransform();
            }
            if (timeLine != null)
            {
                timeLine.Value.Value.Stop();
                Release();
            }

            if (audioFinished)
            {
                StopSlideAnimationAudio();
            }
        }

        private void Release()
        {
            // Clearing the saved fields at the end makes a second call return here without doing
            // anything.
            if (timeLine is null)
            {
                return;
            }

            // Passing null removes any animation on Effect so that the saved effect can be
            // assigned back.
            timeLine.Value.Key.BeginAnimation(UIElement.EffectProperty, null);

            if (oldSlideClipToBounds is { } clipToBounds)
            {
                clipToBounds.Key.ClipToBounds = clipToBounds.Value;
            }

            if (oldSlideCacheMode is { } cacheMode)
            {
                cacheMode.Key.CacheMode = cacheMode.Value;
            }

            if (oldSlideEffect is { } effect)
            {
                effect.Key.Effect = effect.Value;
            }

            oldSlideClipToBounds = null;
            oldSlideCacheMode = null;
            oldSlideEffect = null;
            timeLine = null;
        }

        private void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        private static ImageSource TakeSnap(Slide slide)
        {
            // Renders a slide to a bitmap at the board's content scale. A slide not laid out yet,
            // with an actual size of 0, falls back to its Width and Height; for example, a
            // 1280×720 slide at scale 1.5 gives a 1920×1080 bitmap at 96 DPI, whose VisualBrush
            // Viewbox takes the 1280×720 slide area and stretches it to fill.
            var scale = Board.GetContentScale(slide);

            var width = (int)slide.ActualWidth;
            if (width == 0)
            {
                width = (int)slide.Width;
            }

            var height = (int)slide.ActualHeight;
            if (height == 0)
            {
                height = (int)slide.Height;
            }

            // An unloaded slide is laid out by hand so that it has content to render.
            if (!slide.IsLoaded)
            {
                slide.Arrange(new Rect(0, 0, width, height));
                slide.Measure(new Size(width, height));
            }

            var wd = (int)(width * scale);
            var ht = (int)(height * scale);

            var bmp = new RenderTargetBitmap(wd, ht, 96, 96, PixelFormats.Pbgra32);

            var rect = new Rectangle
            {
                Width = wd,  Height = ht, Fill = new VisualBrush(slide) { Viewbox = new Rect(0, 0, width, height), ViewboxUnits = BrushMappingMode.Absolute },
            };

            // The rectangle is not in any visual tree, so it is measured and arranged here before
            // being rendered.
            rect.Measure(new Size(wd, ht));
            rect.Arrange(new Rect(new Size(wd, ht)));

            bmp.Render(rect);

            return bmp;
        }

        private double velocityRatioAcceleration = 0.5;
        private double velocityRatioDeceleration = 0.5;

        /// <summary>
        /// Each saved value is paired with the element it came from; null means nothing is waiting
        /// to be restored.
        /// </summary>
        private KeyValuePair<UIElement, bool>? oldSlideClipToBounds;
        private KeyValuePair<UIElement, CacheMode>? oldSlideCacheMode;
        private KeyValuePair<UIElement, Effect>? oldSlideEffect;
        private ISlideTransformer slideTransformer;
        /// <summary>
        /// Non-null only while a transition's storyboard is active; Release sets it back to null.
        /// </summary>
        private KeyValuePair<UIElement, Storyboard>? timeLine;
    }
}
