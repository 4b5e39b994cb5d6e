/*
 * Blind animation variant that sets Effect to Out from both the internal parameterless constructor
 * and the owner constructor.
 */
namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class BlindOutAnimation : BlindAnimation
{
    internal BlindOutAnimation() 
    { 
        Initialize(); 
    }

    public BlindOutAnimation(System.Windows.UIElement owner) : base(owner) 
    { 
        Initialize(); 
    }

    private void Initialize() => Effect = Framework.Animations.AnimationEffect.Out;
}
