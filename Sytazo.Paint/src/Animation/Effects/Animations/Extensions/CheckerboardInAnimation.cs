/*
 * Checkerboard animation variant that sets Effect to In from both constructors, after the base
 * constructor has run for the owner overload.
 */
namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class CheckerboardInAnimation : CheckerboardAnimation
{
    internal CheckerboardInAnimation() 
    { 
        Initialize(); 
    }

    public CheckerboardInAnimation(System.Windows.UIElement owner) :
        base(owner) 
    {
        Initialize(); 
    }

    private void Initialize() => Effect = Framework.Animations.AnimationEffect.In;
}
