/*
 * Crumble transition effect that loads its pixel shader from a pack URI and gets the cloud texture
 * from its base. DeepCopy builds a fresh instance.
 */
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - crumble.
    /// </summary>
    public class CrumbleTransitionEffect : CloudyTransitionEffect
    {
        public CrumbleTransitionEffect()
        {
            var effect = new PixelShader { UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/CrumbleTransitionEffect.ps") };
            PixelShader = effect;
        }

        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new CrumbleTransitionEffect();
        }
    }
}
