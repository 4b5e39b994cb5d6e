/*
 * Keeps the owning element hidden for a set delay and then makes it visible. A single key-frame
 * animation sets Visibility to Hidden at time zero, and its Duration is the delay.
 * GetDelayInAniamtion records the owner, sets the delay and points the animation at the owner's
 * Visibility property, so it is ready to add to a storyboard. When the animation completes,
 * OnCompleted removes any animation on the owner's VisibilityProperty and sets the element to
 * Visible.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Animation.Effects.Animations {
    internal class AniamtionDelayInManager {
        /// <summary>
        /// Because FillBehavior is Stop, the held Hidden value is released when the duration ends,
        /// and OnCompleted then sets Visible explicitly.
        /// </summary>
        private readonly ObjectAnimationUsingKeyFrames delayInAniamtion = new ObjectAnimationUsingKeyFrames() {
            KeyFrames = new ObjectKeyFrameCollection()
            {
                new DiscreteObjectKeyFrame(Visibility.Hidden, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)))
            },
            Duration = TimeSpan.FromSeconds(0),
            FillBehavior = FillBehavior.Stop
        };

        private UIElement owner;

        private ObjectAnimationUsingKeyFrames DelayInAniamtion => delayInAniamtion;

        public AniamtionDelayInManager() {
            DelayInAniamtion.Completed += DelayInAniamtionOnCompleted;
        }

        private void DelayInAniamtionOnCompleted(object sender, EventArgs e) {
            OnCompleted();
        }

        /// <summary>
        /// Each call overwrites the stored owner, so OnCompleted only ever affects the most recent
        /// owner.
        /// </summary>
        public ObjectAnimationUsingKeyFrames GetDelayInAniamtion(UIElement owner, Duration beginTime) {
            this.owner = owner;
            SetDelay(beginTime);
            Storyboard.SetTarget(DelayInAniamtion, owner);
            Storyboard.SetTargetProperty(DelayInAniamtion, new PropertyPath("Visibility"));
            return DelayInAniamtion;
        }

        public void SetDelay(Duration beginTime) {
            DelayInAniamtion.Duration = beginTime;
        }

        public void OnCompleted() {
            // Does nothing if GetDelayInAniamtion has not been called yet.
            if (owner == null) return;
            owner.BeginAnimation(UIElement.VisibilityProperty, null);
            owner.Visibility = Visibility.Visible;
        }
    }
}
