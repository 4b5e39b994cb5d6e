/*
 * Loads one pixel shader into a TransitionEffect; the effect's look comes from the shader, not
 * from C# code.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 从小方块堆砌过渡
    /// </summary>
    public class StacksTransitionEffect : TransitionEffect
    {
        public StacksTransitionEffect()
        {
            // Same setup as the sibling effects; only the resource file name differs.
            PixelShader = new System.Windows.Media.Effects.PixelShader()
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/StacksTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            // The copy builds a new instance, which loads its own shader.
            return new StacksTransitionEffect();
        }
    }
}
