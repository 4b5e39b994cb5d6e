/*
 * Transition effect that runs the BloodTransitionEffect.ps shader. The cloud texture is loaded by
 * the CloudyTransitionEffect constructor, which runs before this one.
 */
using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class BloodTransitionEffect : CloudyTransitionEffect
    {
        public BloodTransitionEffect()
        {
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/BloodTransitionEffect.ps");
            PixelShader = pixelShader;
        }

        /// <summary>
        /// A fresh instance is a full copy because its constructors reload both the shader and the
        /// cloud texture.
        /// </summary>
        protected override TransitionEffect DeepCopy()
        {
            return new BloodTransitionEffect();
        }
    }
}
