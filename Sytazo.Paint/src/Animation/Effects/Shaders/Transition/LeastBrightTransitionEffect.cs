/*
 * Transition that runs LeastBrightTransitionEffect.ps and adds no texture or parameter beyond what
 * TransitionEffect provides.
 */
using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class LeastBrightTransitionEffect : TransitionEffect
    {
        public LeastBrightTransitionEffect()
        {
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/LeastBrightTransitionEffect.ps");
            PixelShader = pixelShader;
        }

        /// <summary>
        /// The shader is the only per-instance state, so a new instance fully copies this one.
        /// </summary>
        protected override TransitionEffect DeepCopy()
        {
            return new LeastBrightTransitionEffect();
        }
    }
}
