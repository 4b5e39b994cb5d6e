/*
 * Transition effect that runs CircularBlurTransitionEffect.ps with an extra image texture bound to
 * sampler register 2. The constructor loads both from assembly resources, and copies carry the
 * current texture over.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class CircularBlurTransitionEffect : TransitionEffect
    {
        
        /// <summary>
        /// Registered with bilinear sampling, so the shader reads values interpolated between
        /// texels of the image.
        /// </summary>
        protected static readonly
            DependencyProperty TrigImageProperty =
                ShaderEffect.RegisterPixelShaderSamplerProperty("TrigImage", typeof(CircularBlurTransitionEffect), 2, SamplingMode.Bilinear);

        public CircularBlurTransitionEffect()
        {
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/CircularBlurTransitionEffect.ps");
            PixelShader = pixelShader;

            TrigImage = new ImageBrush(new BitmapImage(Global.MakePackUri(@"Effects/Shaders/Resources/Images/sincosatan.png")));
            // UpdateShaderValue pushes the brush into the shader's sampler now rather than waiting
            // for a later property change.
            UpdateShaderValue(TrigImageProperty);
        }

        protected Brush TrigImage
        {
            get => (Brush)GetValue(TrigImageProperty);
            set => SetValue(TrigImageProperty, value);
        }

        protected override TransitionEffect DeepCopy()
        {
            // The initializer runs after the constructor, so the texture the copy just loaded is
            // replaced by this instance's current TrigImage.
            return new CircularBlurTransitionEffect { TrigImage = TrigImage };
        }
    }
}
