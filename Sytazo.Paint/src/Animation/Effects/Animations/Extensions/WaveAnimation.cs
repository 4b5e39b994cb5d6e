/*
 * Rocks the owner element around the center of its bounds, then returns it to its original
 * transform. InitializeStoryboard wraps the current RenderTransform in a group with a rotation and
 * a translation. It keyframes the rotation angle through +30° and -30° back to 0, keyframes an
 * offset that dips to minus half the element's height, and nests both in one inner storyboard
 * inside CustomStoryboard. OnCompleted drops the transform animations and reinstates the saved
 * transform.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 摇摆动效，满足TV端规范
    /// </summary>
    internal class WaveAnimation : DirectAnimation
    {
        #region Field
        private Transform _renderTransform;
        private Point _ownerCenter;
        #endregion

        #region Properties
        private double TotalSeconds => Duration.TotalSeconds;

        //给定时间内的阻尼周期数
        private readonly double _halt = 0.4;
        #endregion
        
        internal WaveAnimation() : base()
        {
        }

        /// <remarks> Constructor that create this animation for <param name="owner" /> </remarks>
        public WaveAnimation(Framework.Element owner) : base(owner)
        {
        }
        protected override void InitializeStoryboard()
        {
            //获取UIElement所在的Paint的Element坐标
            if (!(Owner is Framework.Element element))
            {
                throw new ArgumentException("Owner isn't element!");
            }
            // The Paint element's bounds supply both the rotation pivot and the height that sizes
            // the offset.
            _ownerCenter = Geometry2D.Center(element.Bounds);

            //获取UIElement的高度
            var height = element.Bounds.Height;
            
            //获取旋转变换
            _renderTransform = Owner.RenderTransform;
            
            //创建变换
            #region RenderTransform
            var rotateTransform = new RotateTransform()
            {
                CenterX = _ownerCenter.X,
                CenterY = _ownerCenter.Y
            };
            var translateTransform = new TranslateTransform();

            // The original transform is kept as child 0, and also in a field for OnCompleted. The
            // property paths below rely on the rotation being at index 1 and the translation at
            // index 2.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_renderTransform);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(translateTransform);

            Owner.RenderTransform = transformGroup;
            #endregion
            
            //init AngleAnimation
            #region AngleAnimation
            DoubleAnimationUsingKeyFrames angleAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    //振幅为±30°
                    new EasingDoubleKeyFrame(30.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 4.0))),
                    new EasingDoubleKeyFrame(-30.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 4.0 * 3.0))),
                    //回归0°
                    new EasingDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds))),
                }
            };
            #endregion

            //init OffsetAnimation
            #region OffsetAnimation
            DoubleAnimationUsingKeyFrames offsetAnimation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    //initial perspective is centerY
                    new EasingDoubleKeyFrame(-height/2, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds/ 2.0))),
                    //回归初始状态
                    new EasingDoubleKeyFrame(0, TotalSeconds > 0.3 ? KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds - 0.1)): KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds))),
                    new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TotalSeconds))),
                }
            };
            #endregion

            //绑定Storyboard
            #region Binding
            Storyboard.SetTarget(angleAnimation, Owner);
            // Angle keyframes sit at a quarter, three quarters and the end of Duration, starting
            // from the rotation's base angle 0. For 2 s: 30° at 0.5 s, -30° at 1.5 s, 0° at 2 s.
            Storyboard.SetTargetProperty(angleAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

            // The offset reaches -height/2 halfway through. It returns to 0 at 0.1 s before the
            // end when Duration exceeds 0.3 s, otherwise at the end, and the last keyframe holds
            // 0. For 1 s and height 80: -40 at 0.5 s, then 0 from 0.9 s to 1 s.
            Storyboard.SetTarget(offsetAnimation, Owner);
            Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.CenterY)"));

            Storyboard.SetTarget(offsetAnimation, Owner);
            Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(TranslateTransform.Y)"));
            #endregion

            // Acceleration and deceleration of 0.5 apply across the whole inner storyboard.
            // FillBehavior.Stop releases the animated values when it ends instead of holding them.
            Storyboard storyboard = new Storyboard()
            {
                Duration = Duration,
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5,
                FillBehavior = FillBehavior.Stop,
                Children = new TimelineCollection()
                {
                    angleAnimation,
                    offsetAnimation,
                }
            };

            //let custom storyboard save it
            CustomStoryboard.Children.Clear();
            // Clearing first means re-initializing replaces the earlier swing instead of running
            // two.
            CustomStoryboard.Children.Add(storyboard);
        }

        protected override void OnCompleted()
        {
            // Passing null removes the animations on RenderTransform, so the saved original can be
            // assigned back and stay in effect.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _renderTransform;

            base.OnCompleted();
        }
    }
}
