/*
 * Transition that runs DownfallTransitionEffect.ps with an image texture bound through the public
 * Input1 sampler at register 1. The file also declares EffectPadding, a plain holder that callers
 * use to set the padding of this effect and of FireWorksTransitionEffect.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class DownfallTransitionEffect : TransitionEffect
    {
        /// <summary>
        /// No sampling mode is passed, so SamplingMode.Auto applies. The property is public, so
        /// callers may replace the texture.
        /// </summary>
        public static readonly DependencyProperty Input1Property =
                ShaderEffect.RegisterPixelShaderSamplerProperty("Input1", typeof(DownfallTransitionEffect), 1);

        public Brush Input1
        {
            get => (Brush) GetValue(Input1Property);
            set => SetValue(Input1Property, value);
        }

        public DownfallTransitionEffect()
        {
            var pixelShader = new PixelShader
            {
                UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/DownfallTransitionEffect.ps")
            };
            PixelShader = pixelShader;

            Input1 = new ImageBrush(new BitmapImage(Global.MakePackUri(@"Effects/Shaders/Resources/Images/smoke.png")));
            UpdateShaderValue(Input1Property);

        }


        /// <summary>
        /// Input1 is assigned after the copy's constructor runs, so a texture set by a caller
        /// survives copying. Padding is not carried over.
        /// </summary>
        protected override TransitionEffect DeepCopy()
        {
            return new DownfallTransitionEffect { Input1 = Input1 };
        }

        /// <summary>
        /// ShaderEffect's padding properties are protected, and this method is the public way to
        /// set them. Padding widens the area the shader may draw beyond the element's bounds. A
        /// null padding throws on the first read.
        /// </summary>
        public void SetPadding(EffectPadding padding)
        {
            PaddingLeft = padding.PaddingLeft;
            PaddingRight = padding.PaddingRight;
            PaddingTop = padding.PaddingTop;
            PaddingBottom = padding.PaddingBottom;
        }
    }

    /// <summary>
    /// Four edge amounts, each 0 until set.
    /// </summary>
    public class EffectPadding
    {
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingBottom { get; set; }
    }
}
