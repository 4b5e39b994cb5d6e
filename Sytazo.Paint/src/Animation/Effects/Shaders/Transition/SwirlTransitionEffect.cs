/*
 * A swirl transition whose TwistAmount dependency property, π by default, feeds pixel shader
 * constant register 1. Both constructors load the shader from a pack URI, and DeepCopy carries
 * TwistAmount into a fresh instance.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    public class SwirlTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty TwistAmountProperty =
            DependencyProperty.Register("TwistAmount", typeof(double), typeof(SwirlTransitionEffect),
                new UIPropertyMetadata(Math.PI, PixelShaderConstantCallback(1)));
        public SwirlTransitionEffect(double twist) :this()
        {
            TwistAmount = twist;
        }
        public SwirlTransitionEffect()
        {
            // Sends the current TwistAmount to register 1 now, because the property callback only
            // runs on a change and so never fires for an untouched default of π.
            UpdateShaderValue(TwistAmountProperty);
            PixelShader = new System.Windows.Media.Effects.PixelShader
            {
                UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/SwirlTransitionEffect.ps")
            };
        }

        public double TwistAmount
        {
            get => (double)GetValue(TwistAmountProperty);
            set => SetValue(TwistAmountProperty, value);
        }
        protected override TransitionEffect DeepCopy()
        {
            return new SwirlTransitionEffect()
            {
                TwistAmount = this.TwistAmount
            };
        }
    }
}
