// Stand-in for the four Blend SDK transitions that Sytazo.Paint uses (Microsoft.Expression.Media.Effects). Their
// compiled pixel shaders cannot be had and no shader compiler runs here, so each one draws through a
// pass-through shader that shows its input, the image the transition ends on; the settings the callers
// give are kept.
using System;
using System.Windows;
using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

namespace Microsoft.Expression.Media.Effects
{
    /// <summary>The side a slide-in comes from and the side it moves to.</summary>
    public enum SlideDirection
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop,
    }

    /// <summary>The shared pass-through shader of the stand-in transitions.</summary>
    internal static class PassThroughShader
    {
        private static readonly Uri Source =
            new Uri("pack://application:,,,/Microsoft.Expression.Effects;component/PassThrough.ps", UriKind.Absolute);

        /// <summary>
        /// Each transition here draws with this one shader, which shows only its input, so Progress
        /// and the old image change nothing on screen, while the Blend SDK transitions move from
        /// the old image to the new as Progress runs.
        /// </summary>
        public static PixelShader Create() => new PixelShader { UriSource = Source };
    }

    public class FadeTransitionEffect : TransitionEffect
    {
        public FadeTransitionEffect()
        {
            PixelShader = PassThroughShader.Create();
        }

        protected override TransitionEffect DeepCopy() => new FadeTransitionEffect();
    }

    public sealed class RippleTransitionEffect : TransitionEffect
    {
        public RippleTransitionEffect()
        {
            PixelShader = PassThroughShader.Create();
        }

        protected override TransitionEffect DeepCopy() => new RippleTransitionEffect();
    }

    public sealed class WaveTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty MagnitudeProperty =
            DependencyProperty.Register(nameof(Magnitude), typeof(double), typeof(WaveTransitionEffect), new PropertyMetadata(0.1));

        public static readonly DependencyProperty PhaseProperty =
            DependencyProperty.Register(nameof(Phase), typeof(double), typeof(WaveTransitionEffect), new PropertyMetadata(0.0));

        public static readonly DependencyProperty FrequencyProperty =
            DependencyProperty.Register(nameof(Frequency), typeof(double), typeof(WaveTransitionEffect), new PropertyMetadata(20.0));

        public WaveTransitionEffect()
        {
            PixelShader = PassThroughShader.Create();
        }

        /// <summary>
        /// Kept and copied but read by no shader, unlike the Blend SDK wave, where it shapes the
        /// distortion.
        /// </summary>
        public double Magnitude
        {
            get => (double)GetValue(MagnitudeProperty);
            set => SetValue(MagnitudeProperty, value);
        }

        public double Phase
        {
            get => (double)GetValue(PhaseProperty);
            set => SetValue(PhaseProperty, value);
        }

        public double Frequency
        {
            get => (double)GetValue(FrequencyProperty);
            set => SetValue(FrequencyProperty, value);
        }

        protected override TransitionEffect DeepCopy() =>
            new WaveTransitionEffect { Magnitude = Magnitude, Phase = Phase, Frequency = Frequency };
    }

    public sealed class SlideInTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty SlideDirectionProperty =
            DependencyProperty.Register(nameof(SlideDirection), typeof(SlideDirection), typeof(SlideInTransitionEffect),
                new PropertyMetadata(SlideDirection.LeftToRight));

        public SlideInTransitionEffect()
        {
            PixelShader = PassThroughShader.Create();
        }

        public SlideDirection SlideDirection
        {
            get => (SlideDirection)GetValue(SlideDirectionProperty);
            set => SetValue(SlideDirectionProperty, value);
        }

        protected override TransitionEffect DeepCopy() => new SlideInTransitionEffect { SlideDirection = SlideDirection };
    }
}
