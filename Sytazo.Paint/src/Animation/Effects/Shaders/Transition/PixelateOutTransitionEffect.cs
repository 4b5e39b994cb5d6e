/*
 * The constructor loads this transition's pixel shader from a pack URI built by
 * Global.MakePackUri; DeepCopy returns a new instance from that same constructor instead of
 * copying property values.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 像素化消失
    /// </summary>
    public class PixelateOutTransitionEffect : TransitionEffect
    {
        public PixelateOutTransitionEffect()
        {
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/PixelateOutTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            return new PixelateOutTransitionEffect();
        }
    }
}
