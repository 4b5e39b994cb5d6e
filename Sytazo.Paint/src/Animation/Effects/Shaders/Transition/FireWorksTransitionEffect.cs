/*
 * Transition that runs FireWorksTransitionEffect.ps with an image texture on the public Input1
 * sampler at register 1. Its SetPadding takes the EffectPadding type declared beside
 * DownfallTransitionEffect.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class FireWorksTransitionEffect : TransitionEffect
    {
        /// <summary>
        /// No sampling mode is given, so SamplingMode.Auto applies.
        /// </summary>
        public static readonly DependencyProperty Input1Property =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input1", typeof(FireWorksTransitionEffect), 1);

        public Brush Input1
        {
            get => (Brush) GetValue(Input1Property);
            set => SetValue(Input1Property, value);
        }

        public FireWorksTransitionEffect()
        {
            var pixelShader = new PixelShader
            {
                UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/FireWorksTransitionEffect.ps")
            };
            PixelShader = pixelShader;

            Input1 = new ImageBrush(new BitmapImage(Global.MakePackUri(@"Effects/Shaders/Resources/Images/fireWorks.png")));
            // Pushes the texture into the shader's sampler during construction.
            UpdateShaderValue(Input1Property);

        }


        protected override TransitionEffect DeepCopy()
        {
            // Carries Input1 into the copy after the copy's constructor runs. The copy's padding
            // stays at its defaults.
            return new FireWorksTransitionEffect { Input1 = Input1 };
        }

        /// <summary>
        /// Copies all four edges onto ShaderEffect's protected padding, so the shader can draw
        /// outside the element's bounds. A null padding throws.
        /// </summary>
        public void SetPadding(EffectPadding padding)
        {
            PaddingLeft = padding.PaddingLeft;
            PaddingRight = padding.PaddingRight;
            PaddingTop = padding.PaddingTop;
            PaddingBottom = padding.PaddingBottom;
        }
    }
}
