/*
 * Transition that pairs CrumbleTransitionEffect.ps with the cloud texture loaded by the
 * CloudyTransitionEffect constructor.
 */
using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class CrumbleTransitionEffect : CloudyTransitionEffect
    {
        public CrumbleTransitionEffect()
        {
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/CrumbleTransitionEffect.ps");
            PixelShader = pixelShader;
        }

        /// <summary>
        /// A new instance is enough, because the constructors reload both the shader and the cloud
        /// texture.
        /// </summary>
        protected override TransitionEffect DeepCopy()
        {
            return new CrumbleTransitionEffect();
        }
    }
}
