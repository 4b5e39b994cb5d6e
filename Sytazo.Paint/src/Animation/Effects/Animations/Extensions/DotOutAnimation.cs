using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// Exit variant of the dot animation; it differs from the base only by setting Effect to Out.
/// </summary>
public class DotOutAnimation : DotAnimation
{
    #region 构造

    internal DotOutAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public DotOutAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        Effect = AnimationEffect.Out;
    }

    #endregion
}
