/*
 * Runs a randomized-lines transition that is horizontal or vertical according to Direction. Each
 * of the two shaders is created on first need and kept, and changing Direction swaps
 * TransitionEffect at once, so the next storyboard uses the matching shader. Direction is
 * persisted through the save info.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class RandomizedLinesEffectAnimation : EffectAnimation
{
    private AnimationDirection _direction = AnimationDirection.Horizontal;
    private RandomizedLinesHorizontalTransitionEffect _horizontalTransitionEffect;
    private RandomizedLinesVerticalTransitionEffect _verticalTransitionEffect;

    [AnimationProperty(AnimationProperty.Direction)]
    public AnimationDirection Direction
    {
        get => _direction;
        set
        {
            // Swapping the shader inside the setter keeps TransitionEffect matched to Direction,
            // including when SetSaveInfoData restores it.
            if (_direction == value) return;
            _direction = value;
            UpdateEffectDirection(value);
            OnPropertyChanged(nameof(Direction));
        }
    }

    /// <summary>
    /// 仅用于序列化。
    /// </summary>
    internal RandomizedLinesEffectAnimation()
    {
        Initialize();
    }

    public RandomizedLinesEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        // Direction is still its Horizontal default here, so construction installs the horizontal
        // shader.
        UpdateEffectDirection(Direction);
    }

    private void UpdateEffectDirection(AnimationDirection direction)
    {
        // Any value other than Horizontal selects the vertical shader.
        if (direction == AnimationDirection.Horizontal)
        {
            _horizontalTransitionEffect ??= new RandomizedLinesHorizontalTransitionEffect()
            {
                Input = TransparentBrush
            };
            TransitionEffect = _horizontalTransitionEffect;
        }
        else
        {
            _verticalTransitionEffect ??= new RandomizedLinesVerticalTransitionEffect()
            {
                Input = TransparentBrush
            };
            TransitionEffect = _verticalTransitionEffect;
        }
    }

    protected override AnimationSaveInfo GetSaveInfoData()
    {
        var info = base.GetSaveInfoData();
        info.Direction = Direction;
        return info;
    }

    protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
    {
        if (saveInfo.Direction.HasValue)
        {
            Direction = saveInfo.Direction.Value;
        }

        base.SetSaveInfoData(saveInfo);
    }
}
