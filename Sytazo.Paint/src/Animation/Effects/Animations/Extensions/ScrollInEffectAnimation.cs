/*
 * Scroll variant whose progress runs from 0.0 up to 1.25. Initialize runs after the base
 * constructor has created the scroll effect.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class ScrollInEffectAnimation : ScrollEffectAnimation
{
    #region 构造

    internal ScrollInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public ScrollInEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartProgress = 0.0;
        EndProgress = 1.25;
    }

    #endregion
}
