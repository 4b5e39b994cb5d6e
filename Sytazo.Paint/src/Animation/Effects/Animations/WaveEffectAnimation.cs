/*
 * Ripples the element with a wave shader. Magnitude, Phase and Frequency are copied into the
 * shader before every storyboard build, so edits made after construction take effect on the next
 * run while the base class animates Progress.
 */
using Microsoft.Expression.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public class WaveEffectAnimation : EffectAnimation
    {
        /// <summary>
        /// Default parameters used until set: magnitude 0.1, phase 14 and frequency 20. Each setter
        /// raises a notification even without a change.
        /// </summary>
        private double _magnitude = 0.1;
        private double _phase = 14;
        private double _frequency = 20;

        public double Magnitude { get => _magnitude; set { _magnitude = value; OnPropertyChanged(nameof(Magnitude)); } }
        public double Phase { get => _phase; set { _phase = value; OnPropertyChanged(nameof(Phase)); } }
        public double Frequency { get => _frequency; set { _frequency = value; OnPropertyChanged(nameof(Frequency)); } }

        /// <summary>
        /// 仅用于序列化。
        /// </summary>
        internal WaveEffectAnimation()
        {
            Initialize();
        }

        public WaveEffectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        protected override void InitializeStoryboard()
        {
            // The parameters are applied first so the base class installs an up-to-date shader.
            ApplyParameters();
            base.InitializeStoryboard();
        }

        private void Initialize()
        {
            TransitionEffect = new WaveTransitionEffect()
            {
                Input = TransparentBrush,
                Magnitude = Magnitude,
                Phase = Phase,
                Frequency = Frequency
            };
        }

        private void ApplyParameters()
        {
            // Leaves the effect untouched if TransitionEffect is not a wave shader.
            if (TransitionEffect is not WaveTransitionEffect waveTransitionEffect) return;

            waveTransitionEffect.Magnitude = Magnitude;
            waveTransitionEffect.Phase = Phase;
            waveTransitionEffect.Frequency = Frequency;
        }
    }
}
