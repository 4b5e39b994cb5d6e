/*
 * Rotates the owner element from StartAngle to EndAngle around RotationCenter, by default one full
 * turn from 0 to 360 degrees. InitializeStoryboard remembers the owner's RenderTransform, appends
 * a RotateTransform after it inside a new group and animates that rotation's Angle. OnCompleted
 * restores the remembered transform. The centre and both angles are written into the save info and
 * are read back only when present.
 */
using Sytazo.Paint.CustomProperties;
using System;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个可以旋转的动画类。
    /// </summary>
    public class RotationAnimation : DirectAnimation
    {
        /// <summary>
        /// 获取或设置旋转中心。
        /// </summary>
        /// <value>旋转中心。</value>
        public Point RotationCenter { get { return _rotationCenter; } set { _rotationCenter = value; OnPropertyChanged("RotationCenter"); } }

        private double _startAngle = 0;
        /// <summary>
        /// 获取或设置旋转开始角度。
        /// </summary>
        [Property("Start")]
        public double StartAngle
        {
            get { return _startAngle; }
            // double.Epsilon is the smallest positive double, so any different value passes this
            // check. Only an identical value skips the update and the notification.
            set { if (Math.Abs(value - _startAngle) >= double.Epsilon) { _startAngle = value; OnPropertyChanged("StartAngle"); } }
        }

        private double _endAngle = 360;
        /// <summary>
        /// 获取或设置旋转结束角度。
        /// </summary>
        [Property("End")]
        public double EndAngle
        {
            get { return _endAngle; }
            set { if (Math.Abs(value - _endAngle) >= double.Epsilon) { _endAngle = value; OnPropertyChanged("EndAngle"); } }
        }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal RotationAnimation()
        {

        }

        /// <summary>
        /// 初始化<see cref="RotationAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner">动画的拥有者<see cref="RotationAnimation"/>。</param>
        public RotationAnimation(UIElement owner)
            : base(owner)
        {

        }

        /// <summary>
        /// 初始化动画的动画集。
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Order matters here. The old transform is child 0 and the rotation is child 1, so the
            // rotation is applied after the existing transform, and the property path below
            // addresses index 1. RotationCenter is therefore taken in the coordinate space that
            // the old transform produces.
            _oldTransform = Owner.RenderTransform;
            var rotate = new RotateTransform()
            {
                CenterX = RotationCenter.X,
                CenterY = RotationCenter.Y
            };
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_oldTransform);
            transformGroup.Children.Add(rotate);
            Owner.RenderTransform = transformGroup;

            // From and To are fixed when the storyboard is built, so angle changes take effect
            // only the next time InitializeStoryboard runs.
            DoubleAnimation rotateAnimation = new DoubleAnimation()
            {
                From = StartAngle,
                To = EndAngle,
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(rotateAnimation, Owner);
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(rotateAnimation);
        }

        /// <summary>
        /// 当旋转动画完成后引发的事件。
        /// </summary>
        protected override void OnCompleted()
        {
            // The animation on RenderTransform is removed before the original transform is
            // reassigned, which drops the temporary group.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _oldTransform;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取旋转动画的存储信息。
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo result = base.GetSaveInfoData();
            result.Center = RotationCenter;
            result.Start = StartAngle;
            result.End = EndAngle;
            return result;
        }

        /// <summary>
        /// 通过存储信息还原旋转动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Each value is copied only if the save info has it, so missing entries keep the
            // current centre and angles.
            if (saveInfo.Center != null)
            {
                RotationCenter = saveInfo.Center;
            }

            if (saveInfo.Start.HasValue)
            {
                StartAngle = saveInfo.Start.Value;
            }

            if (saveInfo.End.HasValue)
            {
                EndAngle = saveInfo.End.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        private Point _rotationCenter;
        private Transform _oldTransform;
    }
}
