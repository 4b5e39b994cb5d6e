/*
 * Fades the owner by animating its Opacity from StartOpacity to EndOpacity over Duration, then
 * restores the opacity it had before. Both bounds are clamped to 0–1 and saved as the Start and
 * End values of the save info.
 */
using Sytazo.Paint.Framework.Animations;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class FadeAnimation : DirectAnimation
{
    private double _oldOpacity;
    private double _startOpacity;
    /// <summary>
    /// With StartOpacity defaulting to 0, an unconfigured fade goes from fully transparent to fully
    /// opaque.
    /// </summary>
    private double _endOpacity = 1;
    
    public double StartOpacity
    {
        get => _startOpacity;
        set
        {
            // Values within double.Epsilon of the current one are ignored; others are clamped, so
            // -0.3 becomes 0 and 1.7 becomes 1.
            if (Math.Abs(_startOpacity - value) > double.Epsilon)
            {
                if (value < 0)
                {
                    _startOpacity = 0;
                }
                else if (value > 1)
                {
                    _startOpacity = 1;
                }
                else
                {
                    _startOpacity = value;
                }
                OnPropertyChanged(nameof(StartOpacity));
            }
        }
    }

    [AnimationProperty(AnimationProperty.Transparency)]
    public double EndOpacity
    {
        get => _endOpacity;
        set
        {
            // Clamped the same way as StartOpacity, for example 2 becomes 1.
            if (Math.Abs(_endOpacity - value) > double.Epsilon)
            {
                if (value < 0d)
                {
                    _endOpacity = 0d;
                }
                else if (value > 1d)
                {
                    _endOpacity = 1d;
                }
                else
                {
                    _endOpacity = value;
                }
                OnPropertyChanged(nameof(EndOpacity));
            }
        }
    }

    /// <summary>
    /// 序列化的时候需要这个东西。
    /// </summary>
    internal FadeAnimation() { }

    public FadeAnimation(UIElement owner) : base(owner) { }

    protected override void InitializeStoryboard()
    {
        // Captured before the animation starts so OnCompleted can put it back.
        _oldOpacity = Owner.Opacity;
        var storyboard = new DoubleAnimation()
        {
            From = StartOpacity,
            To = EndOpacity,
            Duration = Duration,
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio
        };

        Storyboard.SetTarget(storyboard, Owner);
        Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(storyboard);
    }

    protected override void OnCompleted()
    {
        // Clears any animation on the Opacity property, then restores the opacity captured in
        // InitializeStoryboard.
        Owner.BeginAnimation(UIElement.OpacityProperty, null);
        Owner.Opacity = _oldOpacity;
        base.OnCompleted();
    }

    protected override AnimationSaveInfo GetSaveInfoData()
    {
        var info = base.GetSaveInfoData();
        info.Start = StartOpacity;
        info.End = EndOpacity;
        return info;
    }

    /// <summary>
    /// Only values present in the save info are applied, and they pass through the clamping
    /// setters.
    /// </summary>
    protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
    {
        if (saveInfo.Start.HasValue)
        {
            StartOpacity = saveInfo.Start.Value;
        }

        if (saveInfo.End.HasValue)
        {
            EndOpacity = saveInfo.End.Value;
        }
        base.SetSaveInfoData(saveInfo);
    }
}
