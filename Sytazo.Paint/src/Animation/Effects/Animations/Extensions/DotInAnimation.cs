using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// Entrance variant of the dot animation; it differs from the base only by setting Effect to In.
/// </summary>
public class DotInAnimation : DotAnimation
{
    #region 构造

    internal DotInAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public DotInAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        Effect = AnimationEffect.In;
    }

    #endregion
}
