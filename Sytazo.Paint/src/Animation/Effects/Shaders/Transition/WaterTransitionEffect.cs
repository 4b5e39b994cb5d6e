/*
 * Derives from CloudyTransitionEffect but replaces the base shader with its own in the
 * constructor.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 水波过渡
    /// </summary>
    public class WaterTransitionEffect : CloudyTransitionEffect
    {
        public WaterTransitionEffect()
        {
            // Runs after the base constructor, so this shader overrides the one the base
            // installed.
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/WaterTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            // Returns a new instance; base-class property values set on this one are not carried
            // over.
            return new WaterTransitionEffect();
        }
    }
}
