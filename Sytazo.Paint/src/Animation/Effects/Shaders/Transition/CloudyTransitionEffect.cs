/*
 * Base for transitions whose shaders read a cloud texture at sampler register 2. Its constructor
 * loads the texture, and each subclass (Blood, Crumble, DropFade) then assigns its own shader.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public abstract class CloudyTransitionEffect : RandomizedTransitionEffect
    {
        protected static readonly
            DependencyProperty CloudImageProperty =
                ShaderEffect.RegisterPixelShaderSamplerProperty("CloudImage", typeof(CloudyTransitionEffect), 2, SamplingMode.Bilinear);

        /// <summary>
        /// Internal, so only types in this assembly can derive from it. It runs before the subclass
        /// constructor, so CloudImage is already set when the subclass assigns PixelShader.
        /// </summary>
        internal CloudyTransitionEffect()
        {
            CloudImage = new ImageBrush(new BitmapImage(Global.MakePackUri(@"Effects/Shaders/Resources/Images/clouds.png")));
            UpdateShaderValue(CloudImageProperty);
        }


        protected Brush CloudImage
        {
            get => (Brush)GetValue(CloudImageProperty);
            set => SetValue(CloudImageProperty, value);
        }
    }
}
