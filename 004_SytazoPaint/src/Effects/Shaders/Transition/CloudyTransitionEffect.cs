/*
 * Abstract base for transitions that sample a cloud texture: the constructor loads the image into
 * shader sampler 2 and pushes it to the shader, and derived constructors then assign their own
 * pixel shader. Because the constructor is internal, only types in this assembly can derive from
 * it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// base of the transition styles sampling a cloud image.
    /// </summary>
    public abstract class CloudyTransitionEffect : RandomizedTransitionEffect
    {
        protected static readonly DependencyProperty CloudImageProperty = RegisterPixelShaderSamplerProperty(
            "CloudImage", typeof(CloudyTransitionEffect), 2, SamplingMode.Bilinear);

        internal CloudyTransitionEffect()
        {
            CloudImage = new ImageBrush(new BitmapImage(Global.MakePackUri("Effects/Shaders/Resources/Images/clouds.png")));
            UpdateShaderValue(CloudImageProperty);
        }

        protected Brush CloudImage
        {
            get { return (Brush)GetValue(CloudImageProperty); }
            set { SetValue(CloudImageProperty, value); }
        }
    }
}
