using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class DropFadeTransitionEffect : CloudyTransitionEffect
    {
        public DropFadeTransitionEffect()
        {
            // The cloud texture is inherited from the base constructor; only the drop-fade shader
            // is set here.
            var pixelShader = new PixelShader();
            pixelShader.UriSource = Global.MakePackUri(@"Effects/Shaders/Resources/ShaderSource/DropFadeTransitionEffect.ps");
            PixelShader = pixelShader;
        }

        protected override TransitionEffect DeepCopy()
        {
            return new DropFadeTransitionEffect();
        }
    }
}
