/*
 * Builds a transition effect on top of CloudyTransitionEffect and swaps in its own compiled pixel
 * shader; cloning makes a fresh instance.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 旋转碎片
    /// </summary>
    public class RotateCrumbleTransitionEffect : CloudyTransitionEffect
    {
        public RotateCrumbleTransitionEffect()
        {
            // The base constructor has already run, so this assignment replaces whatever shader it
            // installed.
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/RotateCrumbleTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            // Returns a new instance without copying any property values from this one.
            return new RotateCrumbleTransitionEffect();
        }
    }
}
