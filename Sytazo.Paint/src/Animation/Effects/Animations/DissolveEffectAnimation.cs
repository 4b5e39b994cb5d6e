/*
 * Hands EffectAnimation a dissolve transition shader whose Input is the transparent image, so the
 * base storyboard dissolves the element in or out; both constructors install it.
 */
using Microsoft.Xaml.Behaviors.Media;
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class DissolveEffectAnimation : EffectAnimation
{
    /// <summary>
    /// 仅用于序列化。
    /// </summary>
    internal DissolveEffectAnimation()
    {
        Initialize();
    }

    public DissolveEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        TransitionEffect = new DissolveTransitionEffect()
        {
            Input = TransparentBrush
        };
    }
}
