/*
 * Circle stretch transition effect whose constructor loads the shader bytecode from a pack URI and
 * assigns it as the pixel shader. DeepCopy returns a new instance, which loads the same shader
 * again instead of copying fields.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - circle stretch.
    /// </summary>
    public class CircleStretchTransitionEffect : Microsoft.Expression.Media.Effects.TransitionEffect
    {
        public CircleStretchTransitionEffect()
        {
            var effect = new PixelShader { UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/CircleStretchTransitionEffect.ps") };
            PixelShader = effect;
        }

        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new CircleStretchTransitionEffect();
        }
    }
}
