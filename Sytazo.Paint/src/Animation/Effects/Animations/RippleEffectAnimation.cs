/*
 * Gives EffectAnimation a ripple transition shader over the transparent image, so the base
 * storyboard ripples the element in or out.
 */
using Microsoft.Expression.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class RippleEffectAnimation : EffectAnimation
{
    /// <summary>
    /// 序列化的时候会用到。
    /// </summary>
    internal RippleEffectAnimation() => Initialize();

    public RippleEffectAnimation(UIElement owner) : base(owner) => Initialize();

    private void Initialize()
    {
        TransitionEffect = new RippleTransitionEffect()
        {
            Input = TransparentBrush
        };
    }
}
