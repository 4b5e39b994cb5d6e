/*
 * The constructor loads this transition's pixel shader from a pack URI built by
 * Global.MakePackUri; DeepCopy returns a new instance from that same constructor instead of
 * copying property values.
 */
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 缩小时将比较明亮部分多展示一会
    /// </summary>
    public class MostBrightTransitionEffect : TransitionEffect
    {
        public MostBrightTransitionEffect()
        {
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/MostBrightTransitionEffect.ps")
            };
        }
        protected override TransitionEffect DeepCopy()
        {
            return new MostBrightTransitionEffect();
        }
    }
}
