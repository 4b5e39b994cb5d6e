/*
 * Wraps a single pixel shader as a TransitionEffect and adds no properties of its own.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 边缘缩小过渡
    /// </summary>
    public class ShrinkTransitionEffect : TransitionEffect
    {
        public ShrinkTransitionEffect()
        {
            // Set in the constructor, so each instance gets its own PixelShader object.
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/ShrinkTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            // Clones by plain construction, since there are no added properties to copy.
            return new ShrinkTransitionEffect();
        }
    }
}
