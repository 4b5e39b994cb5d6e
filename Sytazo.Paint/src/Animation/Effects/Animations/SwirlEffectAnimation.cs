/*
 * Swirls the element in or out with a swirl shader. TwistAmount is copied into the shader before
 * each storyboard build, so changes made after construction apply on the next run.
 */
using Microsoft.Xaml.Behaviors.Media;
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public class SwirlEffectAnimation : EffectAnimation
    {
        /// <summary>
        /// A twist of 20 is used until TwistAmount is set; the setter raises a notification even
        /// when the value is unchanged.
        /// </summary>
        private double _twistAmount = 20;

        public double TwistAmount { get => _twistAmount; set { _twistAmount = value; OnPropertyChanged(nameof(TwistAmount)); } }

        /// <summary>
        /// 仅用于序列化。
        /// </summary>
        internal SwirlEffectAnimation()
        {
            Initialize();
        }

        public SwirlEffectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        protected override void InitializeStoryboard()
        {
            ApplyTwistAmount();
            base.InitializeStoryboard();
        }

        private void Initialize()
        {
            TransitionEffect = new SwirlTransitionEffect()
            {
                Input = TransparentBrush,
                TwistAmount = TwistAmount
            };
        }

        private void ApplyTwistAmount()
        {
            // Skips the update when TransitionEffect has been replaced by a non-swirl shader.
            if (TransitionEffect is not SwirlTransitionEffect swirlTransitionEffect) return;

            swirlTransitionEffect.TwistAmount = TwistAmount;
        }
    }
}
