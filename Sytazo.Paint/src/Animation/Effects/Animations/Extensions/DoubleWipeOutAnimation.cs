using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// Exit double wipe; unlike the entrance variant it overrides Effect to Out in both
/// constructors.
/// </summary>
public class DoubleWipeOutAnimation : DoubleWipeAnimation
{
    #region 构造

    internal DoubleWipeOutAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public DoubleWipeOutAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        Effect = AnimationEffect.Out;
    }

    #endregion
}
