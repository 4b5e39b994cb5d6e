// Stand-in for Microsoft.Xaml.Behaviors.Media.TransitionEffect of the Microsoft.Xaml.Behaviors.Wpf package,
// which no registry here serves: the base of the pixel-shader transitions that blend an old image into the
// new one as Progress goes from 0 to 1.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Microsoft.Xaml.Behaviors.Media
{
    /// <summary>
    /// A pixel-shader transition: sampler 0 is the new image (<see cref="Input"/>), sampler 1 the old one
    /// (<see cref="OldImage"/>), and constant register 0 the <see cref="Progress"/> of the transition.
    /// </summary>
    public abstract class TransitionEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(TransitionEffect), 0, SamplingMode.NearestNeighbor);

        public static readonly DependencyProperty OldImageProperty =
            RegisterPixelShaderSamplerProperty("OldImage", typeof(TransitionEffect), 1, SamplingMode.NearestNeighbor);

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(double), typeof(TransitionEffect),
                new PropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        protected TransitionEffect()
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(OldImageProperty);
            UpdateShaderValue(ProgressProperty);
        }

        /// <summary>The image the transition ends on.</summary>
        public Brush Input
        {
            get => (Brush)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }

        /// <summary>The image the transition starts from.</summary>
        public Brush OldImage
        {
            get => (Brush)GetValue(OldImageProperty);
            set => SetValue(OldImageProperty, value);
        }

        /// <summary>How far the transition has gone, from 0 (old image) to 1 (input).</summary>
        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// Makes a copy of this transition with its settings.
        /// </summary>
        protected abstract TransitionEffect DeepCopy();
    }
}
