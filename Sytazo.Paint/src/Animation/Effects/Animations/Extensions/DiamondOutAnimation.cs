/*
 * Diamond animation variant that sets Effect to Out through Initialize, which both the internal
 * parameterless constructor and the owner constructor call after the base constructor runs.
 */
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// The diamond wrapped service for <see cref="AnimationEffect.Out"/>
/// </summary>
public class DiamondOutAnimation : DiamondAnimation
{
    internal DiamondOutAnimation() => Initialize();

    public DiamondOutAnimation(global::System.Windows.UIElement owner) : base(owner) => Initialize();

    private void Initialize() => Effect = Framework.Animations.AnimationEffect.Out;
}
