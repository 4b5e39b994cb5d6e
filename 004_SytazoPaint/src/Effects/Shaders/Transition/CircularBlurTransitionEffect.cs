/*
 * Circular blur transition effect that loads its pixel shader and binds an extra image texture to
 * a shader sampler. DeepCopy copies that texture brush into the new instance.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - circular unfold.
    /// </summary>
    public class CircularBlurTransitionEffect : Microsoft.Expression.Media.Effects.TransitionEffect
    {
        /// <summary>
        /// Sampler index 2 must match the register that the shader declares for this texture.
        /// </summary>
        protected static readonly DependencyProperty TrigImageProperty = RegisterPixelShaderSamplerProperty("TrigImage", typeof(CircularBlurTransitionEffect), 2, SamplingMode.Bilinear);

        public CircularBlurTransitionEffect()
        {
            var effect = new PixelShader { 
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/CircularBlurTransitionEffect.ps") };
            PixelShader = effect;

            TrigImage = new ImageBrush(new BitmapImage(Global.MakePackUri("Effects/Shaders/Resources/Images/sincosatan.png")));
            // Pushes the brush to the shader now, so the sampler is bound before the first render.
            UpdateShaderValue(TrigImageProperty);
        }

        protected Brush TrigImage
        {
            get { return (Brush)GetValue(TrigImageProperty); }
            set { SetValue(TrigImageProperty, value); }
        }

        /// <summary>
        /// The new instance's constructor loads the image again, and then this instance's brush
        /// replaces it.
        /// </summary>
        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new CircularBlurTransitionEffect
            {
                TrigImage = TrigImage
            };
        }
    }
}
