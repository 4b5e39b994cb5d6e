/*
 * Plays a whirling entrance. InitializeStoryboard keeps the owner's RenderTransform, appends
 * rotate, scale and translate transforms after it in a TransformGroup, and fills CustomStoryboard
 * with keyframe animations that reach those children by index. The element comes in from the right
 * while turning from -90 degrees, dips down and narrows around the midpoint, then returns to its
 * plain size. OnCompleted clears the animated RenderTransform and restores the saved one, so it
 * relies on InitializeStoryboard having run first.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 旋转进入 动画
    /// </summary>
    public class WhirlInAnimation : DirectAnimation
    {
        /// <summary>
        /// 保存当前 Owner 的 RenderTransform
        /// </summary>
        private Transform? _saveRenderTransform;
        /// <summary>
        /// Center of the element's Bounds, used as the pivot for both the rotation and the scaling.
        /// </summary>
        private Point _renderTransformOriginPoint;

        /// <summary>
        /// Every keyframe time below is a fraction of this value, read when the storyboard is
        /// built. With a 1 s duration the keyframes fall at 0, 0.2, 0.25, 0.5 and 1 s.
        /// </summary>
        private double TotalSeconds => Duration.TotalSeconds;

        /// <summary>
        ///     基础过场动画类
        /// </summary>
        internal WhirlInAnimation() { }

        /// <summary>
        ///     基础过场动画类
        /// </summary>
        public WhirlInAnimation(Element owner) : base(owner) { }

        /// <summary>
        /// 初始化故事板
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // The pivot needs Bounds, which comes from Element, so any other owner throws before
            // the transform is touched.
            if (Owner is not Element ownerElement)
            {
                throw new ArgumentException("Owner isn't element!");
            }

            _renderTransformOriginPoint = Geometry2D.Center(ownerElement.Bounds);

            _saveRenderTransform = Owner.RenderTransform;

            RotateTransform rotateTransform = new()
            {
                CenterX = _renderTransformOriginPoint.X,
                CenterY = _renderTransformOriginPoint.Y
            };

            ScaleTransform scaleTransform = new()
            {
                CenterX = _renderTransformOriginPoint.X,
                CenterY = _renderTransformOriginPoint.Y
            };

            TranslateTransform translateTransform = new();

            // The property paths below depend on this child order: the saved transform is [0],
            // rotation [1], scale [2] and translation [3]. Inserting or reordering children here
            // breaks those paths.
            TransformGroup transformGroup = new();
            transformGroup.Children.Add(_saveRenderTransform);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(translateTransform);

            Owner.RenderTransform = transformGroup;

            // Rotation runs from -90 to 0 degrees over the first half with a quadratic
            // ease-in-out. It then holds 0, because its last keyframe ends at TotalSeconds / 2.
            DoubleAnimationUsingKeyFrames rotateAngleAnimation = new()
            {
                KeyFrames = new DoubleKeyFrameCollection
                {
                    new EasingDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))),
                    new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 2)))
                    {
                        EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
                    },
                }
            };
            // There is no keyframe at time 0, so ScaleX starts from its base value 1 and stays
            // there until one fifth of the time. It narrows to 0.1 at the midpoint and widens back
            // to 1 by the end; with 1 s that is 0.2 s, 0.5 s and 1 s.
            DoubleAnimationUsingKeyFrames scaleAnimationX = new()
            {
                KeyFrames = new DoubleKeyFrameCollection
                {
                    new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 5))),
                    new EasingDoubleKeyFrame(0.1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 2)))
                    {
                        EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseInOut }
                    },
                    new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds)))
                    {
                        EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseOut }
                    },
                }
            };
            // Uses the same timing as ScaleX but only goes down to 0.9, so the element keeps most
            // of its height while it narrows.
            DoubleAnimationUsingKeyFrames scaleAnimationY = new()
            {
                KeyFrames = new DoubleKeyFrameCollection
                {
                    new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 5))),
                    new EasingDoubleKeyFrame(0.9, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 2)))
                    {
                        EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseInOut }
                    },
                    new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds)))
                    {
                        EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseOut }
                    },
                }
            };
            // Y stays at its base 0 until a quarter of the time, moves 150 units down by the
            // midpoint and returns to 0 at the end, with each segment eased in and out.
            DoubleAnimationUsingKeyFrames translateAnimationY = new()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 4)))
                    {
                        EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
                    },
                    new EasingDoubleKeyFrame(150, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 2)))
                    {
                        EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
                    },
                    new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds)))
                    {
                        EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
                    }
                }
            };
            // Starts 600 units to the right and moves to 0 by the midpoint. That segment is
            // linear, because the final keyframe has no easing function.
            DoubleAnimationUsingKeyFrames translateAnimationX = new()
            {
                KeyFrames = new DoubleKeyFrameCollection
                {
                    new EasingDoubleKeyFrame(600, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)))
                    {
                        EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
                    },
                    new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds / 2)))
                }
            };

            // Every animation targets Owner and reaches its transform through the group index. The
            // storyboard lasts as long as the children that end at TotalSeconds: both scales and
            // the Y translation.
            Storyboard.SetTarget(rotateAngleAnimation, Owner);
            Storyboard.SetTargetProperty(rotateAngleAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));
            Storyboard.SetTarget(scaleAnimationX, Owner);
            Storyboard.SetTargetProperty(scaleAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(ScaleTransform.ScaleX)"));
            Storyboard.SetTarget(scaleAnimationY, Owner);
            Storyboard.SetTargetProperty(scaleAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(ScaleTransform.ScaleY)"));
            Storyboard.SetTarget(translateAnimationX, Owner);
            Storyboard.SetTargetProperty(translateAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
            Storyboard.SetTarget(translateAnimationY, Owner);
            Storyboard.SetTargetProperty(translateAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));

            // Cleared first, so rebuilding does not leave animations from an earlier build beside
            // the new ones.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(translateAnimationY);
            CustomStoryboard.Children.Add(rotateAngleAnimation);
            CustomStoryboard.Children.Add(translateAnimationX);
            CustomStoryboard.Children.Add(scaleAnimationY);
            CustomStoryboard.Children.Add(scaleAnimationX);
        }

        /// <summary>
        /// 动画完成后
        /// </summary>
        protected override void OnCompleted()
        {
            // 废除动画
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);

            // 还原 UIElement.RenderTransformProperty
            Owner.RenderTransform = _saveRenderTransform;
            base.OnCompleted();
        }
    }
}
