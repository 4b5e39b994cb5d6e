/*
 * Derives from CloudyTransitionEffect but sets its own pixel shader, loaded from a pack URI;
 * DeepCopy builds a new instance through the constructor instead of copying property values.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 放射抖动
    /// </summary>
    public class RadialWiggleTransitionEffect : CloudyTransitionEffect
    {
        public RadialWiggleTransitionEffect()
        {
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/RadialWiggleTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            return new RadialWiggleTransitionEffect();
        }
    }
}
