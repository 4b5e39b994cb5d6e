/*
 * Slides the element with a slide-in shader. Just before each storyboard build, it makes the old
 * image or the input transparent according to Effect and maps Orientation onto the shader's
 * SlideDirection, then lets the base animate Progress. Effect and Orientation are persisted
 * through the save info.
 */
using System.Windows;
using Sytazo.Paint.Framework.Animations;
using Microsoft.Expression.Media.Effects;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class SlideEffectAnimation : EffectAnimation
{
    #region Private Fields

    /// <summary>
    /// Defaults to In, so an unconfigured slide brings the element into view.
    /// </summary>
    private AnimationEffect _effect = AnimationEffect.In;
    private AnimationOrientation _orientation;

    #endregion Private Fields

    #region Public Properties

    public AnimationOrientation Orientation
    {
        get => _orientation;
        set
        {
            if (_orientation == value) return;
            _orientation = value;
            OnPropertyChanged(nameof(Orientation));
        }
    }

    /// <summary>
    /// Protected, so outside subclasses it changes only through SetSaveInfoData.
    /// </summary>
    protected AnimationEffect Effect
    {
        get => _effect;
        set
        {
            if (_effect == value) return;
            _effect = value;
            OnPropertyChanged(nameof(Effect));
        }
    }

    #endregion Public Properties

    /// <summary>
    /// 仅用于序列化。
    /// </summary>
    internal SlideEffectAnimation()
    {
        Initialize();
    }

    public SlideEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    protected override void InitializeStoryboard()
    {
        // Configures the shader first, so the base class installs the already configured effect.
        ApplyEffectAndDirection();
        base.InitializeStoryboard();
    }

    protected override AnimationSaveInfo GetSaveInfoData()
    {
        var info = base.GetSaveInfoData();
        info.Effect = Effect;
        info.Orientation = Orientation;
        return info;
    }

    protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
    {
        if (saveInfo.Effect.HasValue)
        {
            Effect = saveInfo.Effect.Value;
        }
        if (saveInfo.Orientation.HasValue)
        {
            Orientation = saveInfo.Orientation.Value;
        }
        base.SetSaveInfoData(saveInfo);
    }

    private void Initialize()
    {
        TransitionEffect = new SlideInTransitionEffect();
    }

    private void ApplyEffectAndDirection()
    {
        // Relies on TransitionEffect still being the SlideInTransitionEffect from Initialize; the
        // cast throws if another type was assigned.
        var effect = (SlideInTransitionEffect)TransitionEffect;
        switch (Effect)
        {
            // In makes the old image transparent so the element slides in; Out makes Input
            // transparent so it slides out.
            case AnimationEffect.In:
                TransitionEffect.OldImage = TransparentBrush;
                break;
            case AnimationEffect.Out:
                TransitionEffect.Input = TransparentBrush;
                break;
        }

        switch (Orientation)
        {
            // The shader direction is set opposite to the orientation name: RightToLeft gives
            // LeftToRight. The diagonals collapse to vertical slides, and any orientation not
            // listed leaves SlideDirection unchanged.
            case AnimationOrientation.RightToLeft:
                effect.SlideDirection = SlideDirection.LeftToRight;
                break;
            case AnimationOrientation.LeftToRight:
                effect.SlideDirection = SlideDirection.RightToLeft;
                break;
            case AnimationOrientation.BottomToTop:
            case AnimationOrientation.RightBottomToLeftTop:
                effect.SlideDirection = SlideDirection.TopToBottom;
                break;
            case AnimationOrientation.TopToBottom:
            case AnimationOrientation.RightTopToLeftBottom:
                effect.SlideDirection = SlideDirection.BottomToTop;
                break;
        }
    }
}
