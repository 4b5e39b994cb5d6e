/*
 * Shakes an element by rocking it about the center of its bounds between -ShakeAngle and
 * +ShakeAngle. InitializeStoryboard wraps the element's current RenderTransform in a group with a
 * new RotateTransform as child 1. It then schedules three animations of that rotation's angle: a
 * lead-in to -ShakeAngle, an auto-reversing swing, and a recovery back to 0. Magnitude sets the
 * length of one swing through DurationRatio, and the timing properties split Duration into these
 * phases. OnCompleted restores the saved transform, so InitializeStoryboard must run first.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 抖动
/// </summary>
public class ShakeAnimation : DirectAnimation
{
    /// <summary>
    /// 抖动角度
    /// </summary>
    private double _shakeAngle = 4;

    /// <summary>
    /// 抖动强度
    /// </summary>
    private AnimationMagnitude _magnitude = AnimationMagnitude.Medium;

    /// <summary>
    /// 抖动强度
    /// </summary>
    [AnimationProperty(AnimationProperty.Magnitude)]
    public AnimationMagnitude Magnitude
    {
        get => _magnitude;
        set
        {
            // Equal values return early, so no change notification fires.
            if (value == _magnitude)
            {
                return;
            }
            _magnitude = value;
            OnPropertyChanged(nameof(Magnitude));
        }
    }

    /// <summary>
    /// 一次抖动角度
    /// </summary>
    protected double ShakeAngle
    {
        get => _shakeAngle;
        set
        {
            // 不能为0
            if (Math.Abs(value) > double.Epsilon)
            {
                // Negative input is stored as its magnitude because the storyboard supplies both
                // signs; zero or near-zero input is ignored and the old angle kept.
                _shakeAngle = Math.Abs(value);
                OnPropertyChanged(nameof(ShakeAngle));
            }
        }
    }

    /// <summary>
    /// 时间系数
    /// </summary>
    protected double DurationRatio
    {
        get
        {
            // 弱/中/强：2/1/0.5
            var durationRatio = 1.0;
            // Magnitudes not listed keep 1. With the 100 ms base swing, Weak gives 200 ms per
            // swing and Strong gives 50 ms.
            switch (Magnitude)
            {
                case AnimationMagnitude.Weak:
                    durationRatio = 2;
                    break;
                case AnimationMagnitude.Medium:
                    durationRatio = 1;
                    break;
                case AnimationMagnitude.Strong:
                    durationRatio = 0.5;
                    break;
            }
            return durationRatio;
        }
    }

    /// <summary>
    /// 一次抖动的时间
    /// </summary>
    protected TimeSpan OnceShakeTimeSpan => TimeSpan.FromMilliseconds(OnceShakeSeconds * DurationRatio);

    /// <summary>
    /// 重复时长
    /// </summary>
    protected TimeSpan RepeatTime
    {
        get
        {
            // 前置时长
            var beiginDuration = Duration.TotalMilliseconds - OnceShakeTimeSpan.TotalMilliseconds / 2;
            // Example: Duration 1000 ms at Medium gives a 100 ms swing and a 50 ms lead-in, so the
            // swing repeats for 950 ms. Duration 40 ms gives 40 - 50 < 0, so there is no repeat at
            // all.
            return beiginDuration < double.Epsilon ? TimeSpan.Zero : TimeSpan.FromMilliseconds(Duration.TotalMilliseconds - BeforehandDuration.TotalMilliseconds);
        }
    }

    /// <summary>
    /// 重复动画前置时长
    /// </summary>
    protected TimeSpan BeforehandDuration
    {
        get
        {
            // 前置时长
            var beiginDurationMilliseconds = Duration.TotalMilliseconds - OnceShakeTimeSpan.TotalMilliseconds / 2;
            // Normally half a swing, for example 50 ms at Medium. When Duration is shorter than
            // half a swing, the lead-in takes half of Duration instead, for example 20 ms of 40.
            return beiginDurationMilliseconds < double.Epsilon ? TimeSpan.FromMilliseconds(Duration.TotalMilliseconds / 2) : TimeSpan.FromMilliseconds(OnceShakeTimeSpan.TotalMilliseconds / 2);
        }
    }

    /// <summary>
    /// 回复阶段开始时间
    /// </summary>
    protected TimeSpan RecoveryBeginTime
    {
        get
        {
            /// 总时长为1，直接时间为0
            if (Duration.TotalMilliseconds <= 1)
            {
                return TimeSpan.Zero;
            }
            // 前置时长
            var beiginDurationMilliseconds = Duration.TotalMilliseconds - OnceShakeTimeSpan.TotalMilliseconds / 2;
            // Normally recovery starts at the full Duration (1000 ms in the example above); with a
            // very short Duration it starts halfway, at 20 ms of 40, right after the lead-in.
            return beiginDurationMilliseconds < double.Epsilon ? TimeSpan.FromMilliseconds(Duration.TotalMilliseconds / 2) : Duration;
        }
    }

    /// <summary>
    /// 回复动画时长
    /// </summary>
    protected TimeSpan RecoveryDuration
    {
        get
        {
            /// 总时长为1，直接时间为0
            if (Duration.TotalMilliseconds <= 1)
            {
                return TimeSpan.Zero;
            }
            // 前置时长
            var beiginDurationMilliseconds = Duration.TotalMilliseconds - OnceShakeTimeSpan.TotalMilliseconds / 2;
            // Uses the 100 ms constant directly, so this is 50 ms whatever the Magnitude; a very
            // short Duration gives half of Duration instead.
            return beiginDurationMilliseconds < double.Epsilon ? TimeSpan.FromMilliseconds(Duration.TotalMilliseconds / 2) : TimeSpan.FromMilliseconds(OnceShakeSeconds / 2);
        }
    }

    /// <summary>
    /// 旋转中心点
    /// </summary>
    protected Point RotationCenter { get => _rotationCenter; set => _rotationCenter = value; }

    /// <summary>
    /// 旋转中心点
    /// </summary>
    private Point _rotationCenter;

    /// <summary>
    /// 一次抖动时延
    /// </summary>
    private const double OnceShakeSeconds = 100;

    /// <summary>
    /// 变换
    /// </summary>
    private Transform _transform;

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal ShakeAnimation()
    {
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public ShakeAnimation(Element owner) : base(owner)
    {
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        // Taken from the untransformed bounds when the storyboard is built.
        RotationCenter = Geometry2D.Center(element.Bounds);
        // Saved so OnCompleted can put the element's own transform back once the group is
        // discarded.
        _transform = Owner.RenderTransform;
        RotateTransform shakeTransform = new RotateTransform
        {
            CenterX = RotationCenter.X,
            CenterY = RotationCenter.Y
        };
        TransformGroup transformGroup = new TransformGroup();
        // The existing transform stays as child 0 so the shake is applied on top of it; the
        // rotation must be child 1 because every PropertyPath below indexes Children[1].
        transformGroup.Children.Add(_transform);
        transformGroup.Children.Add(shakeTransform);
        Owner.RenderTransform = transformGroup;

        // No From, so it starts from the rotation's current angle (0 on the new transform) and
        // eases into the first lean.
        var beginning = new DoubleAnimation
        {
            To = -ShakeAngle,
            Duration = BeforehandDuration,
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn }
        };

        // Begins when the lead-in ends. AutoReverse makes each cycle run from -angle to +angle and
        // back, and the RepeatBehavior time limits how long the cycling lasts.
        var repeat = new DoubleAnimation
        {
            BeginTime = BeforehandDuration,
            From = -ShakeAngle,
            To = ShakeAngle,
            Duration = OnceShakeTimeSpan,
            AutoReverse = true,
            RepeatBehavior = new RepeatBehavior(RepeatTime),
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
        };

        // Eases the angle back to 0 from wherever the swing left it, starting at
        // RecoveryBeginTime.
        var recovery = new DoubleAnimation
        {
            To = 0,
            BeginTime = RecoveryBeginTime,
            Duration = RecoveryDuration,
            EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
        };

        // All three animations drive the same Angle; their BeginTime values, not their order in
        // the storyboard, sequence them.
        Storyboard.SetTarget(beginning, Owner);
        Storyboard.SetTargetProperty(beginning, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

        Storyboard.SetTarget(repeat, Owner);
        Storyboard.SetTargetProperty(repeat, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

        Storyboard.SetTarget(recovery, Owner);
        Storyboard.SetTargetProperty(recovery, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

        // Cleared first, so building the storyboard again does not keep animations from an earlier
        // build.
        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(beginning);
        CustomStoryboard.Children.Add(repeat);
        CustomStoryboard.Children.Add(recovery);
    }

    /// <summary>
    /// 完成时
    /// </summary>
    protected override void OnCompleted()
    {
        /// 清除渲染变换
        Owner.BeginAnimation(FrameworkElement.RenderTransformProperty, null);
        /// 还原变换
        Owner.RenderTransform = _transform;
        // The base completion runs only after the original transform is back in place.
        base.OnCompleted();
    }

    /// <inheritdoc cref="AnimationSaveInfo.Magnitude" /> 
    protected override AnimationSaveInfo GetSaveInfoData()
    {
        var saveInfo = base.GetSaveInfoData();
        // Magnitude is saved with the base data, so reloading restores the same strength.
        saveInfo.Magnitude = Magnitude;
        return saveInfo;
    }

    /// <inheritdoc cref="AnimationSaveInfo.Magnitude" /> 
    protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
    {
        // Save data without a magnitude leaves the current value, Medium by default.
        if (saveInfo.Magnitude.HasValue)
        {
            Magnitude = saveInfo.Magnitude.Value;
        }
        base.SetSaveInfoData(saveInfo);
    }
}
