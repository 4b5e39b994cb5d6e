/*
 * Brings the owner in by scaling it from 0 to 3 about the centre of its transformed bounds, while
 * its opacity rises from 0 to 1 and later falls back to 0. The whole run lasts twice Duration and
 * is cut into thirds for the opacity steps. InitializeStoryboard records the owner's opacity and
 * RenderTransform before changing them, and OnCompleted clears the animations and puts both back.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class InchingScaleInAnimation : DirectAnimation
{
    
    #region 字段

    
    /// <summary>
    /// These hold the owner's opacity and RenderTransform from before the storyboard was built, and
    /// OnCompleted restores both.
    /// </summary>
    private double _previousOpacity;
    private Transform _previousTransform;

    
    #endregion


    #region 构造

    internal InchingScaleInAnimation()
    {
    }

    /// <inheritdoc />
    public InchingScaleInAnimation(Element owner) : base(owner)
    {
    }

    #endregion

    #region 方法

    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        
        // 获取中心点
        var center = Geometry2D.Center(element.TransformedBounds());
        
        // 记录初始透明度
        _previousOpacity = Owner.Opacity;
        
        // 记录初始变形
        _previousTransform = Owner.RenderTransform;
    
        // 添加变形使其可以以中心点放大
        var scaleTransform = new ScaleTransform()
        {
            CenterX = center.X,
            CenterY = center.Y,
        };
        // The previous transform stays at index 0 and the scale sits at index 1, which the ScaleX
        // and ScaleY property paths rely on.
        var transformGroup = new TransformGroup();
        transformGroup.Children.Add(_previousTransform);
        transformGroup.Children.Add(scaleTransform);
        Owner.RenderTransform = transformGroup;

        // All timings use twice Duration. With Duration 1 s, customDuration is 2 s: the scale runs
        // from 0 to 2 s, opacity rises over 0 to 0.667 s, holds, and falls from 1.333 s to 2 s.
        var customDuration = Duration.TotalSeconds * 2;

        // 动画
        var beginTime = TimeSpan.FromSeconds(0);
        // scaleDuration serves as the start of the fade-out; the scale key frames themselves end
        // at the full customDuration.
        var scaleDuration = TimeSpan.FromSeconds(customDuration * 2 / 3);
        var opacityBeginTime = TimeSpan.FromSeconds(customDuration * 1 / 3);
        var opacityDuration = TimeSpan.FromSeconds(customDuration * 1 / 3);

        var scaleAnimationWidth = new DoubleAnimationUsingKeyFrames();
        var scaleAnimationHeigth = new DoubleAnimationUsingKeyFrames();
        
        Storyboard.SetTarget(scaleAnimationWidth, Owner);
        Storyboard.SetTargetProperty(scaleAnimationWidth, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
        Storyboard.SetTarget(scaleAnimationHeigth, Owner);
        Storyboard.SetTargetProperty(scaleAnimationHeigth, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
        
        
        // Scale 0 collapses the element to its centre at the start. By customDuration it reaches 3
        // times its size, following the key spline.
        var keyFrame0 = new SplineDoubleKeyFrame()
        {
            KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)),
            Value = 0
        };
        
        var keyFrame1 = new SplineDoubleKeyFrame()
        {
            KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(customDuration)),
            Value = 3,
            KeySpline = new KeySpline(0.66, 0.55, 1, 0)
        }; 
        
        // The same two key frames feed both axes, which keeps width and height scaling in step.
        scaleAnimationWidth.KeyFrames.Add(keyFrame0);
        scaleAnimationHeigth.KeyFrames.Add(keyFrame0);
        scaleAnimationWidth.KeyFrames.Add(keyFrame1);
        scaleAnimationHeigth.KeyFrames.Add(keyFrame1);
        
        // opacityBeginTime doubles as the fade-in length, so fading in ends exactly where the
        // middle third begins.
        var opacityAnimationIn = new DoubleAnimation()
        {
            BeginTime = beginTime,
            Duration = opacityBeginTime,
            AccelerationRatio = 0.3,
            DecelerationRatio = 0.7
        };
        var opacityAnimationOut = new DoubleAnimation()
        {
            BeginTime = scaleDuration,
            Duration = opacityDuration,
            EasingFunction = new PowerEase()
            {
                EasingMode = EasingMode.EaseIn
            },
            AccelerationRatio = 0.7,
            DecelerationRatio = 0.3
        };

        Storyboard.SetTarget(opacityAnimationIn, Owner);
        Storyboard.SetTargetProperty(opacityAnimationIn, new PropertyPath("Opacity"));
        opacityAnimationIn.From = 0;
        opacityAnimationIn.To = 1;
        Storyboard.SetTarget(opacityAnimationOut, Owner);
        Storyboard.SetTargetProperty(opacityAnimationOut, new PropertyPath("Opacity"));
        opacityAnimationOut.From = 1;
        opacityAnimationOut.To = 0;
        
        // The storyboard is cleared first so that rebuilding it does not keep the old animations.
        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(scaleAnimationWidth);
        CustomStoryboard.Children.Add(scaleAnimationHeigth);
        CustomStoryboard.Children.Add(opacityAnimationIn);
        CustomStoryboard.Children.Add(opacityAnimationOut);
    }

    protected override void OnCompleted()
    {
        // Animations on both properties are cleared before the saved values are assigned, because
        // an animated value overrides a plain local assignment.
        Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
        Owner.BeginAnimation(UIElement.OpacityProperty, null);

        Owner.RenderTransform = _previousTransform;
        Owner.Opacity = _previousOpacity;
        
        base.OnCompleted();
    }

    #endregion
}
