/*
 * Derives from CloudyTransitionEffect but sets its own pixel shader, loaded from a pack URI;
 * DeepCopy builds a new instance through the default constructor instead of copying any property
 * values.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 随机圆形显示
    /// </summary>
    public class RandomCircleRevealTransitionEffect : CloudyTransitionEffect
    {
        public RandomCircleRevealTransitionEffect()
        {
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/RandomCircleRevealTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            return new RandomCircleRevealTransitionEffect();
        }
    }
}
