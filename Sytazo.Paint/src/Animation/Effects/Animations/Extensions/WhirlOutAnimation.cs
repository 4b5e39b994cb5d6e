/*
 * Narrows the owner element to a sliver while dropping it, springs it back to full size as it
 * rises to its place, and finally tips it a quarter turn while sliding it sideways.
 * InitializeStoryboard wraps the current RenderTransform in a group with rotation, scale and
 * translation, with rotation and scale pivoting on the bounds center. It then adds five keyframe
 * timelines directly to CustomStoryboard. OnCompleted removes the transform animations and
 * reinstates the saved transform.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 落地动效，满足TV端规范
    /// </summary>
    public class WhirlOutAnimation : DirectAnimation
    {
        #region Field
        private Transform _renderTransform;
        private Point _ownerCenter;
        #endregion

        #region Properties
        private double TotalSeconds => Duration.TotalSeconds;
        #endregion
        
        internal WhirlOutAnimation() : base()
        {

        }

        /// <remarks> Constructor that create this animation for <param name="owner" /> </remarks>
        public WhirlOutAnimation(Framework.Element owner) : base(owner)
        {
        }
        protected override void InitializeStoryboard()
        {
            //获取UIElement所在的Paint的Element坐标
            if (!(Owner is Framework.Element element))
            {
                // Only a Paint element has the Bounds needed for the pivot, so any other owner is
                // rejected.
                throw new ArgumentException("Owner isn't element!");
            }
            // Rotation and scale both pivot on the center of the element's bounds, so the
            // narrowing and turning happen around its middle.
            _ownerCenter = Geometry2D.Center(element.Bounds);
            
            //获取旋转变换
            _renderTransform = Owner.RenderTransform;
            
            //创建变换
            #region RenderTransform
            var rotateTransform = new RotateTransform()
            {
                CenterX = _ownerCenter.X,
                CenterY = _ownerCenter.Y
            };

            var scaleTransform = new ScaleTransform()
            {
                CenterX = _ownerCenter.X,
                CenterY = _ownerCenter.Y
            };

            var translateTransform = new TranslateTransform();

            // The original transform stays as child 0, so the effect is layered on top of it. The
            // property paths below depend on rotation at index 1, scale at 2 and translation at 3.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_renderTransform);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(translateTransform);

            Owner.RenderTransform = transformGroup;
            #endregion

            //init AngleAnimation
            #region AngleAnimation
            DoubleAnimationUsingKeyFrames angleAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    new EasingDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 2.0))),//initial angle
                    new EasingDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds)))
                    {
                        // The angle holds its base value 0 until half of Duration, then eases in
                        // and out to -90° at the end.
                        EasingFunction = new QuadraticEase()
                        {
                            EasingMode = EasingMode.EaseInOut
                        }
                    },
                }
            };
            #endregion

            //init ScaleXAnimation
            #region ScaleXAnimation
            DoubleAnimationUsingKeyFrames scaleXAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    //初始缩放0.1
                    new EasingDoubleKeyFrame(0.1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 2.0)))
                    {
                        // ScaleX eases in from the scale's base value 1 down to 0.1 at the halfway
                        // point.
                        EasingFunction = new PowerEase()
                        {
                            EasingMode = EasingMode.EaseIn
                        }
                    },
                    //接近 80%的动画周期缩放1
                    new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 5.0 * 4.0)))
                    {
                        // ScaleX returns to 1 at 80% of Duration and holds there for the rest. For
                        // 2 s that is 0.1 at 1 s and 1 at 1.6 s.
                        EasingFunction = new PowerEase()
                        {
                            EasingMode = EasingMode.EaseInOut
                        }
                    },
                }
            };
            #endregion

            //init ScaleYAnimation
            #region ScaleYAnimation
            DoubleAnimationUsingKeyFrames scaleYAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    //初始缩放0.9
                    new EasingDoubleKeyFrame(0.9, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 2.0)))
                    {
                        // ScaleY uses the same timing but dips only to 0.9, so at the halfway
                        // point the element is about 10% as wide and 90% as tall.
                        EasingFunction = new PowerEase()
                        {
                            EasingMode = EasingMode.EaseIn
                        }
                    },
                    //接近 80%的动画周期缩放1
                    new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 5.0 * 4.0)))
                    {
                        // ScaleY returns to 1 at 80% of Duration, in step with ScaleX, so both
                        // axes regain full size together.
                        EasingFunction = new PowerEase()
                        {
                            EasingMode = EasingMode.EaseInOut
                        }
                    },
                }
            };
            #endregion

            //init XAnimation
            #region XAnimation
            DoubleAnimationUsingKeyFrames xAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    new EasingDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 2.0))),
                    new EasingDoubleKeyFrame(600, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds)))
                    {
                        // X stays at 0 for the first half, then eases to 600 units by the end, so
                        // the sideways slide overlaps the quarter turn.
                        EasingFunction = new QuadraticEase()
                        {
                            EasingMode = EasingMode.EaseInOut
                        }
                    },
                }
            };
            #endregion

            //init YAnimation
            #region YAnimation
            DoubleAnimationUsingKeyFrames yAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    //transY
                    new EasingDoubleKeyFrame(150.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 2.0)))
                    {
                        // Y eases down to 150 units by the halfway point, while the scale shrinks.
                        EasingFunction = new QuadraticEase()
                        {
                            EasingMode = EasingMode.EaseInOut
                        }
                    },
                    //回归初始状态
                    new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 4.0 * 3.0)))
                    {
                        // Y then eases back to 0 by three quarters of Duration and holds there.
                        // For 2 s: 150 at 1 s and 0 at 1.5 s, before the scale is fully restored
                        // at 1.6 s.
                        EasingFunction = new QuadraticEase()
                        {
                            EasingMode = EasingMode.EaseInOut
                        }
                    },
                }
            };
            #endregion

            //绑定Storyboard
            #region Binding
            Storyboard.SetTarget(angleAnimation, Owner);
            // Each path reaches into the group by index, so reordering the Children.Add calls
            // above would send values to the wrong transform or leave a path unresolved.
            Storyboard.SetTargetProperty(angleAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

            Storyboard.SetTarget(scaleXAnimation, Owner);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(scaleYAnimation, Owner);
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(ScaleTransform.ScaleY)"));

            Storyboard.SetTarget(xAnimation, Owner);
            Storyboard.SetTargetProperty(xAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));

            Storyboard.SetTarget(yAnimation, Owner);
            Storyboard.SetTargetProperty(yAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            #endregion
            
            //let custom storyboard save it
            CustomStoryboard.Children.Clear();
            //add to storyboard to runtime
            CustomStoryboard.Children.Add(yAnimation);
            // These timelines go straight into CustomStoryboard after it is cleared. Their add
            // order does not change timing, because every keyframe uses an absolute time.
            CustomStoryboard.Children.Add(angleAnimation);
            CustomStoryboard.Children.Add(xAnimation);
            CustomStoryboard.Children.Add(scaleYAnimation);
            CustomStoryboard.Children.Add(scaleXAnimation);
        }

        protected override void OnCompleted()
        {
            // Removing the animations on RenderTransform before assigning it lets the saved
            // original transform take effect again once the effect ends.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _renderTransform;
            
            base.OnCompleted();
        }
    }
}
