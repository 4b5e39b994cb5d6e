/*
 * Transition that runs DissolveTransitionEffect.ps with a noise image at sampler register 2. It
 * derives straight from RandomizedTransitionEffect rather than CloudyTransitionEffect, so it
 * carries this texture and no cloud image.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class DissolveTransitionEffect : RandomizedTransitionEffect
    {
        protected static readonly
            DependencyProperty NoiseImageProperty =
                ShaderEffect.RegisterPixelShaderSamplerProperty("NoiseImage", typeof(DissolveTransitionEffect), 2, SamplingMode.Bilinear);

        public DissolveTransitionEffect()
        {
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/DissolveTransitionEffect.ps");
            PixelShader = pixelShader;

            NoiseImage = new ImageBrush(new BitmapImage(Global.MakePackUri(@"Effects/Shaders/Resources/Images/noise.png")));
            // Sends the brush to the shader's sampler at construction instead of waiting for a
            // later change.
            UpdateShaderValue(NoiseImageProperty);
        }

        protected Brush NoiseImage
        {
            get => (Brush)GetValue(NoiseImageProperty);
            set => SetValue(NoiseImageProperty, value);
        }

        protected override TransitionEffect DeepCopy()
        {
            // The initializer runs after the constructor, so the copy ends up with this instance's
            // NoiseImage rather than the one its own constructor loaded.
            return new DissolveTransitionEffect { NoiseImage = NoiseImage };
        }
    }
}
