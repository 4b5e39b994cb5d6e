/*
 * Makes the owner element pulse: each beat scales it from 1 up to EnlargingScale about the centre
 * of its bounds, then eases back to 1, and the beat repeats RepeatTimes times. Beat length comes
 * from Magnitude, and the repeat count comes from Duration divided by the length of a full beat.
 * InitializeStoryboard wraps the owner's existing RenderTransform in a group with a ScaleTransform
 * that the animations target, and OnCompleted puts the saved transform back. ScaleCenter travels
 * through the save info.
 */
using System;
using Sytazo.Paint.Framework.Animations;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class HeartbeatAnimation : MagnitudeAnimation
{
    #region 属性

    /// <summary>
    /// 单次心动持续时间
    /// </summary>
    protected TimeSpan OnceHeartbeatDuration
    {
        get
        {
            // Weak uses the OnceWeakMilliseconds constant and Strong uses 100 ms. Medium, or any
            // other value, falls to the 200 ms default.
            switch (Magnitude)
            {
                case AnimationMagnitude.Weak:
                    return TimeSpan.FromMilliseconds(OnceWeakMilliseconds);
                case AnimationMagnitude.Strong:
                    return TimeSpan.FromMilliseconds(100);
                default:
                    return TimeSpan.FromMilliseconds(200);
            }
        }
    }

    /// <inheritdoc />
    public override double RepeatTimes
    {
        get
        {
            // A Duration under 50 ms gets no repeats at all.
            if (Duration.TotalMilliseconds < 50)
            {
                return 0;
            }

            double count = 1;

            // A full beat lasts twice OnceHeartbeatDuration (0.7 growing plus 1.3 shrinking),
            // hence the division by 2. Medium with a 1000 ms Duration gives 1000 / 200 / 2 = 2.5,
            // which Math.Round turns into 2 because it rounds halves to even. Strong with 1000 ms
            // gives 5. A magnitude outside the three cases keeps count 1.
            switch (Magnitude)
            {
                case AnimationMagnitude.Weak:
                    count = Duration.TotalMilliseconds / OnceWeakMilliseconds / 2;
                    break;
                case AnimationMagnitude.Medium:
                    count = Duration.TotalMilliseconds / 200 / 2;
                    break;
                case AnimationMagnitude.Strong:
                    count = Duration.TotalMilliseconds / 100 / 2;
                    break;
            }

            // Once Duration reaches 50 ms, at least one beat plays: Medium at 300 ms gives 0.75,
            // which is raised to 1.
            if (count < 1)
            {
                return 1;
            }
            else
            {
                return Math.Round(count);
            }
        }
    }

    /// <summary>
    /// 放大倍数
    /// </summary>
    private double enlargingScale = 1.2;

    protected double EnlargingScale
    {
        get
        {
            return enlargingScale;
        }
        set
        {
            // Values below 1 are clamped to 1, so the growing phase never shrinks the element; for
            // example, 0.8 becomes 1.
            enlargingScale = value < 1 ? 1 : value;
            OnPropertyChanged(nameof(EnlargingScale));
        }
    }

    /// <summary>
    /// 放大缩小中心
    /// </summary>
    private Point scaleCenter;
    /// <summary>
    /// Only stored and restored through GetSaveInfoData and SetSaveInfoData. InitializeStoryboard
    /// computes its scale centre from the element's bounds.
    /// </summary>
    public Point ScaleCenter
    {
        get
        {
            return scaleCenter;
        }
        set
        {
            scaleCenter = value;
            OnPropertyChanged(nameof(ScaleCenter));
        }
    }

    /// <summary>
    /// 放大持续时间
    /// </summary>
    protected TimeSpan MagnificationDuration
    {
        get
        {
            // Growing takes 70% of a beat length and shrinking takes 130%, for example 140 ms and
            // 260 ms for Medium. Together they make the doubled cycle that RepeatTimes divides by.
            return TimeSpan.FromMilliseconds(OnceHeartbeatDuration.TotalMilliseconds * .7);
        }
    }

    /// <summary>
    /// 缩小持续时间
    /// </summary>
    protected TimeSpan ShrinkDuration
    {
        get
        {
            return TimeSpan.FromMilliseconds(OnceHeartbeatDuration.TotalMilliseconds * 1.3);
        }
    }

    #endregion

    #region 字段

    /// <summary>
    /// Holds the transform the owner had before the most recent storyboard build.
    /// </summary>
    private Transform previousTransform;

    #endregion
    
    #region 构造

    internal HeartbeatAnimation()
    {
        IsFrequencyCompatibility = true;
    }

    /// <inheritdoc />
    public HeartbeatAnimation(Element owner) : base(owner)
    {
        IsFrequencyCompatibility = true;
    }

    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        
        // 获取初始图元的中心点
        var center = Geometry2D.Center(element.Bounds);

        // This is captured before the group replaces RenderTransform, so the original can be
        // reattached at completion.
        previousTransform = Owner.RenderTransform;

        // 添加变形使其可以以中心点放大
        var scaleTransform = new ScaleTransform()
        {
            CenterX = center.X,
            CenterY = center.Y,
        };
        // The old transform goes in first and the ScaleTransform second, so the property paths
        // below reach the scale as Children[1]. Changing this order breaks every path.
        var transformGroup = new TransformGroup();
        transformGroup.Children.Add(previousTransform);
        transformGroup.Children.Add(scaleTransform);
        Owner.RenderTransform = transformGroup;

        // 创建放大动画
        var magnificationX = new DoubleAnimation
        {
            Duration = MagnificationDuration,
            From = 1,
            To = EnlargingScale,
            AccelerationRatio = 0.4,
            EasingFunction = new QuadraticEase
            {
                EasingMode = EasingMode.EaseOut
            }
        };
        // X and Y get separate but identical animations, so both axes grow together from 1 to
        // EnlargingScale.
        var magnificationY = new DoubleAnimation
        {
            Duration = MagnificationDuration,
            From = 1,
            To = EnlargingScale,
            AccelerationRatio = 0.4,
            EasingFunction = new QuadraticEase
            {
                EasingMode = EasingMode.EaseOut
            }
        };
        
        // 创建缩小动画
        var shrinkX = new DoubleAnimation()
        {
            BeginTime = MagnificationDuration,
            Duration = ShrinkDuration,
            To = 1,
            EasingFunction = new BackEase()
            {
                EasingMode = EasingMode.EaseOut
            }
        };
        // The shrink animations set no From, so they start from the value the growing animations
        // hold at their end, EnlargingScale. They begin exactly when growing ends. BackEase in
        // EaseOut mode overshoots its target, so the scale briefly dips below 1 before settling.
        var shrinkY = new DoubleAnimation()
        {
            BeginTime = MagnificationDuration,
            Duration = ShrinkDuration,
            To = 1,
            EasingFunction = new BackEase()
            {
                EasingMode = EasingMode.EaseOut
            }
        };

        // Every animation targets the owner and reaches the ScaleTransform through the group at
        // index 1.
        Storyboard.SetTarget(magnificationX, Owner);
        Storyboard.SetTargetProperty(magnificationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
        Storyboard.SetTarget(magnificationY, Owner);
        Storyboard.SetTargetProperty(magnificationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
        Storyboard.SetTarget(shrinkX, Owner);
        Storyboard.SetTargetProperty(shrinkX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
        Storyboard.SetTarget(shrinkY, Owner);
        Storyboard.SetTargetProperty(shrinkY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
        
        // 创建一次心动动画
        var onceHeartbeat = new Storyboard()
        {
            RepeatBehavior = new RepeatBehavior(RepeatTimes),
        };
        
        // The four animations form one inner storyboard, whose RepeatBehavior repeats the whole
        // grow-and-shrink beat.
        onceHeartbeat.Children.Clear();
        onceHeartbeat.Children.Add(magnificationX);
        onceHeartbeat.Children.Add(magnificationY);
        onceHeartbeat.Children.Add(shrinkX);
        onceHeartbeat.Children.Add(shrinkY);

        // Clearing first keeps a rebuilt storyboard from stacking a second set of beats onto
        // CustomStoryboard.
        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(onceHeartbeat);
    }

    #endregion

    #region 方法

    protected override void OnCompleted()
    {
        // Any animation on RenderTransform is cleared, then the saved transform replaces the
        // TransformGroup built in InitializeStoryboard.
        Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
        Owner.RenderTransform = previousTransform;

        base.OnCompleted();
    }

    protected override AnimationSaveInfo GetSaveInfoData()
    {
        var info = base.GetSaveInfoData();

        // ScaleCenter is converted to the storage point type for saving.
        info.Center = (Sytazo.Storage.Standard.Point)ScaleCenter;

        return info;
    }

    protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
    {
        // The centre is restored before the base restores the remaining settings.
        ScaleCenter = (Point)saveInfo.Center;

        base.SetSaveInfoData(saveInfo);
    }

    #endregion
}
