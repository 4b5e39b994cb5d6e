/*
 * Darkest fading transition effect that loads its pixel shader from a pack URI in the constructor.
 * DeepCopy returns a new instance, which loads the same shader again.
 */
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - darkest fading.
    /// </summary>
    public class LeastBrightTransitionEffect : Microsoft.Expression.Media.Effects.TransitionEffect
    {
        public LeastBrightTransitionEffect()
        {
            var effect = new PixelShader { UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/LeastBrightTransitionEffect.ps") };
            PixelShader = effect;
        }

        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new LeastBrightTransitionEffect();
        }
    }
}
