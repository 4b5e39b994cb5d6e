/*
 * Stacks variant whose progress runs from 0.0 up to 10.0, a far wider range than the other In
 * variants. The range is set after the base constructor has run.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class StacksInEffectAnimation : StacksEffectAnimation
{
    #region 构造

    internal StacksInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public StacksInEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartProgress = 0.0;
        EndProgress = 10.0;
    }

    #endregion
}
