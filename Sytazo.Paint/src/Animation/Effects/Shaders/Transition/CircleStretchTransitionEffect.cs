/*
 * Transition effect that runs the CircleStretchTransitionEffect.ps pixel shader and adds no
 * sampler or parameter of its own.
 */
using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class CircleStretchTransitionEffect : TransitionEffect
    {
        public CircleStretchTransitionEffect()
        {
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/CircleStretchTransitionEffect.ps");
            PixelShader = pixelShader;
        }

        /// <summary>
        /// The shader is the only state set per instance, so a new instance is a complete copy.
        /// </summary>
        protected override TransitionEffect DeepCopy()
        {
            return new CircleStretchTransitionEffect();
        }
    }
}
