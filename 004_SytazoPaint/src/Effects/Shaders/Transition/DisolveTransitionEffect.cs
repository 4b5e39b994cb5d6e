/*
 * Noise dissolve transition effect that loads its pixel shader and binds a noise image to shader
 * sampler 2. It derives from the randomized base rather than the cloudy one, so it defines its own
 * texture property.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// transition style - noise dissolving.
    /// </summary>
    public class DisolveTransitionEffect : RandomizedTransitionEffect
    {
        /// <summary>
        /// Index 2 must match the sampler register that the shader reads the noise texture from.
        /// </summary>
        protected static readonly DependencyProperty NoiseImageProperty = RegisterPixelShaderSamplerProperty(
            "NoiseImage", typeof(DisolveTransitionEffect), 2, SamplingMode.Bilinear);

        public DisolveTransitionEffect()
        {
            var effect = new PixelShader { 
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/DisolveTransitionEffect.ps")
            };
            PixelShader = effect;

            NoiseImage = new ImageBrush(new BitmapImage(Global.MakePackUri("Effects/Shaders/Resources/Images/noise.png")));
            // Without this call the shader would not see the brush until the property next
            // changes.
            UpdateShaderValue(NoiseImageProperty);
        }

        protected Brush NoiseImage
        {
            get { return (Brush)GetValue(NoiseImageProperty); }
            set { SetValue(NoiseImageProperty, value); }
        }

        /// <summary>
        /// The constructor reloads the noise image and the initializer then overwrites it with this
        /// instance's brush.
        /// </summary>
        protected override Microsoft.Expression.Media.Effects.TransitionEffect DeepCopy()
        {
            return new DisolveTransitionEffect
            {
                NoiseImage = NoiseImage
            };
        }
    }
}
