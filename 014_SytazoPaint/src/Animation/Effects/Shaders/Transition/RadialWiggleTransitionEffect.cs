using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 放射抖动
    /// </summary>
    public class RadialWiggleTransitionEffect : CloudyTransitionEffect
    {
        /// <summary>
        /// Replaces the shader set by CloudyTransitionEffect; that base class keeps its own
        /// properties.
        /// </summary>
        public RadialWiggleTransitionEffect()
        {
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/RadialWiggleTransitionEffect.ps")
            };
        }
        /// <summary>
        /// Returns this instance, so a copy and its source are one object.
        /// </summary>
        protected override TransitionEffect DeepCopy()
        {
            return this;
        }
    }
}
