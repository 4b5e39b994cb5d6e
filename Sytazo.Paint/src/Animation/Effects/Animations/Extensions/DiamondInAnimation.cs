using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// The diamond wrapped service for <see cref="AnimationEffect.In"/>
/// </summary>
public class DiamondInAnimation : DiamondAnimation
{
    /// <summary>
    /// Both constructors set the effect, so every instance plays inward.
    /// </summary>
    internal DiamondInAnimation() => Initialize();

    public DiamondInAnimation(global::System.Windows.UIElement owner) : base(owner) => Initialize();

    private void Initialize() => Effect = Framework.Animations.AnimationEffect.In;
}
