using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// Sets nothing itself; the two subclasses below share the dissolve shader and differ only in
    /// their noise image.
    /// </summary>
    public class RandomizedLinesTransitionEffect : DissolveTransitionEffect
    {
        public RandomizedLinesTransitionEffect()
        {
        }
    }

    /// <summary>
    /// 随机斜纹
    /// </summary>
    public class RandomizedLinesHorizontalTransitionEffect :RandomizedLinesTransitionEffect
    {
        /// <summary>
        /// 横向
        /// </summary>
        public RandomizedLinesHorizontalTransitionEffect()
        {
            // The dissolve shader is reused; the horizontal stripes come only from the noise image
            // below.
            PixelShader = new PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/DissolveTransitionEffect.ps")
            };
            NoiseImage = new ImageBrush(new BitmapImage(Global.MakePackUri("Effects/Shaders/Resources/Images/randomLinesHorizontal.png")));
            // The shader is assigned first, then the noise brush is pushed to the sampler.
            UpdateShaderValue(NoiseImageProperty);
        }
    }
    /// <summary>
    /// 随机竖纹
    /// </summary>
    public class RandomizedLinesVerticalTransitionEffect : RandomizedLinesTransitionEffect
    {
        /// <summary>
        /// 纵向
        /// </summary>
        public RandomizedLinesVerticalTransitionEffect()
        {
            // The dissolve shader is reused; the vertical stripes come only from the noise image
            // below.
            PixelShader = new PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/DissolveTransitionEffect.ps")
            };
            NoiseImage = new ImageBrush(new BitmapImage(Global.MakePackUri("Effects/Shaders/Resources/Images/randomLinesVertical.png")));
            // The shader is assigned first, then the noise brush is pushed to the sampler.
            UpdateShaderValue(NoiseImageProperty);
        }
    }

    /// <summary>
    /// Abstract with an internal constructor, so only this assembly can derive from it, and the
    /// factory never registers it.
    /// </summary>
    public abstract class RandomizedTransitionEffect : TransitionEffect
    {
        internal RandomizedTransitionEffect()
        {
            // A dependency property's default value never fires its change callback, so the 0.0
            // seed is sent to register 1 by hand.
            UpdateShaderValue(RandomSeedProperty);
        }

        /// <summary>
        /// Gets or sets the random seed, which can be used to advance the noise function (to get a different noise value).
        /// Differs from Offset, which is just the XY coordinate passed to the noise function.
        /// </summary>
        public double RandomSeed
        {
            get => (double)GetValue(RandomSeedProperty);
            set => SetValue(RandomSeedProperty, value);
        }

        /// <summary>
        /// Identifies the RandomSeed dependency property.
        /// </summary>
        public static readonly DependencyProperty RandomSeedProperty =
            DependencyProperty.Register(nameof(RandomSeed), typeof(double), typeof(RandomizedTransitionEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));
    }
}
