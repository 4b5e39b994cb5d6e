/*
 * Blood transition effect that loads its pixel shader from a pack URI and gets the cloud texture
 * sampler from its cloudy base. DeepCopy builds a fresh instance, which reloads both.
 */
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - blood.
    /// </summary>
    public class BloodTransitionEffect : CloudyTransitionEffect
    {
        public BloodTransitionEffect()
        {
            var effect = new PixelShader { UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/BloodTransitionEffect.ps") };
            PixelShader = effect;
        }

        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new BloodTransitionEffect();
        }
    }
}
