/*
 * Drop fade transition effect that loads its pixel shader from a pack URI and gets the cloud
 * texture from its base. DeepCopy returns a fresh instance.
 */
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - drop fading.
    /// </summary>
    public class DropFadeTransitionEffect : CloudyTransitionEffect
    {
        public DropFadeTransitionEffect()
        {
            var effect = new PixelShader { UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/DropFadeTransitionEffect.ps") };
            PixelShader = effect;
        }

        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new DropFadeTransitionEffect();
        }
    }
}
