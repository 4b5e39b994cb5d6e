/*
 * Blind animation variant whose constructors forward the owner to the base and set nothing else.
 */
namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class BlindInAnimation : BlindAnimation
{
    internal BlindInAnimation() 
    {
    }

    public BlindInAnimation(global::System.Windows.UIElement owner) 
        : base(owner)
    {
    }
}
