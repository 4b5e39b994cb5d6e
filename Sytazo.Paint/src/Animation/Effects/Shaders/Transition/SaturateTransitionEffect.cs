/*
 * Wraps one pixel shader as a TransitionEffect; the class only loads the shader and clones itself.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 加饱和度过渡
    /// </summary>
    public class SaturateTransitionEffect : TransitionEffect
    {
        public SaturateTransitionEffect()
        {
            // WPF loads the shader bytecode from the pack URI built from this relative resource
            // path.
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/SaturateTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            // The new instance loads its own shader; there is no state to copy, since this class
            // declares no properties.
            return new SaturateTransitionEffect();
        }
    }
}
