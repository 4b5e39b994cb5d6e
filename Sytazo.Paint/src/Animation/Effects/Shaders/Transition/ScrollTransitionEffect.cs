/*
 * A transition that feeds its shader a second sampler, Input1, on sampler register 1, and a Scale
 * constant on constant register 1 with a default of 1.0. The default constructor loads the shader
 * and fills Input1 with an image brush from a pack URI. DeepCopy carries over only Scale, and the
 * copy gets its own newly loaded image.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 滑动过渡
    /// </summary>
    public class ScrollTransitionEffect : TransitionEffect
    {
        /// <summary>
        ///    Register the "Input1" sampler property with the
        ///    ShaderEffect.RegisterPixelShaderSamplerProperty helper.
        /// </summary>
        public static readonly DependencyProperty Input1Property =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input1", typeof(ScrollTransitionEffect), 1);

        /// <summary>
        /// Scale Dependancy Property
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(ScrollTransitionEffect),
                new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));
        /// <summary>
        /// Gets or sets the Input1 brush.
        /// </summary>
        /// <value>The Input1 brush.</value>
        public Brush Input1
        {
            get => (Brush)GetValue(Input1Property);
            set => SetValue(Input1Property, value);
        }
        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        /// <summary>
        /// Runs the default constructor first, so the shader and Input1 already exist when Scale is
        /// set; new ScrollTransitionEffect(2.0) sends 2.0 to register 1 through the property
        /// callback.
        /// </summary>
        public ScrollTransitionEffect(double scale):this()
        {
            Scale = scale;
        }
        public ScrollTransitionEffect()
        {
            this.PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/ScrollTransitionEffect.ps")
            };
            Input1 = new ImageBrush(new BitmapImage(Global.MakePackUri("Effects/Shaders/Resources/Images/theStar.png")));
            // Sends the brush to sampler register 1 right away, so the shader has its second input
            // from the first render.
            UpdateShaderValue(Input1Property);
        }
        protected override TransitionEffect DeepCopy()
        {
            // Going through the scale constructor also loads a fresh Input1 image, so a custom
            // Input1 on this instance is not copied.
            return new ScrollTransitionEffect(Scale);
        }
    }
}
