/*
 * Checkerboard animation variant that sets Effect to Out from both constructors, after the base
 * constructor has run for the owner overload.
 */
namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class CheckerboardOutAnimation : CheckerboardAnimation
{
    internal CheckerboardOutAnimation() 
    { 
        Initialize(); 
    }

    public CheckerboardOutAnimation(System.Windows.UIElement owner) : 
        base(owner) 
    {
        Initialize();
    }

    private void Initialize() => Effect = Framework.Animations.AnimationEffect.Out;
}
