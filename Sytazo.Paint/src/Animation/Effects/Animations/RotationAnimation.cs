/*
 * Spins an element from StartAngle to EndAngle about RotationCenter by animating a RotateTransform
 * appended after the element's existing render transform. RotationCenter is kept in owner
 * coordinates and shifted into board coordinates by the top-left of the owner's outline bounds
 * when the storyboard is built. The two public transform methods are inverses of each other.
 * OnCompleted removes the animation and restores the saved transform, and the save methods carry
 * the center and both angles.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 旋转动画.
    /// </summary>
    public class RotationAnimation : DirectAnimation
    {
        #region 公开属性

        /// <summary>
        /// 中心点.
        /// </summary>
        [AnimationProperty(AnimationProperty.RotationCenter)]
        public Point RotationCenter
        {
            get { return rotationCenter; }

            set
            {
                this.rotationCenter = value;
                this.OnPropertyChanged("RotationCenter");
            }
        }

        /// <summary>
        /// 起始角度.
        /// </summary>
        public double StartAngle
        {
            get { return startAngle; }

            set
            {
                // A change smaller than double.Epsilon counts as equal and raises no notification,
                // whereas EndAngle and RotationCenter notify on every set.
                if (Math.Abs(value - this.startAngle) > double.Epsilon)
                {
                    this.startAngle = value;
                    this.OnPropertyChanged("StartAngle");
                }
            }
        }

        /// <summary>
        /// 结束角度.
        /// </summary>
        [AnimationProperty(AnimationProperty.RotationAngle)]
        public double EndAngle
        {
            get { return endAngle; }

            set
            {
                this.endAngle = value;
                this.OnPropertyChanged("EndAngle");
            }
        }

        private double startAngle;
        /// <summary>
        /// With the defaults, the element makes one full turn, from 0 to 360 degrees.
        /// </summary>
        private double endAngle = 360;
        private Point rotationCenter;
        private Transform originalRenderTransform;

        #endregion

        #region 构造函数

        internal RotationAnimation() { }

        /// <summary>
        /// 初始化旋转动画.
        /// </summary>
        /// <param name="owner">动画所归属的图形.</param>
        public RotationAnimation(UIElement owner)
            : base(owner)
        {
        }
        #endregion

        #region 重写方法

        protected override void InitializeStoryboard()
        {
            // 保存原有模板.
            this.originalRenderTransform = Owner.RenderTransform;

            // 设置动画模板.
            var animationCenter = TransformPointOwnerToBoard(RotationCenter);

            RotateTransform animationRenderTransform = new RotateTransform
            {
                CenterX = animationCenter.X,
                CenterY = animationCenter.Y,
            };

            // The rotation is child 1, matching the index in the property path below; the original
            // transform at index 0 is applied first.
            TransformGroup allRenderTransform = new TransformGroup();
            allRenderTransform.Children.Add(originalRenderTransform);
            allRenderTransform.Children.Add(animationRenderTransform);

            Owner.RenderTransform = allRenderTransform;

            // From is set explicitly, so every play starts at StartAngle rather than at the
            // current angle.
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                From = StartAngle,
                To = EndAngle,
                Duration = Duration,
                AccelerationRatio = this.AccelerationRatio,
                DecelerationRatio = this.DecelerationRatio,
            };

            Storyboard.SetTarget(doubleAnimation, Owner);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(doubleAnimation);
        }

        /// <summary>
        /// 还原形状模板.
        /// </summary>
        protected override void OnCompleted()
        {
            // 先移除 Storyboard 动画，再重置 RenderTransform，否则 RenderTransformation 会保留动画停止那一刻的快照
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);

            // 还原 RenderTransform.
            Owner.RenderTransform = originalRenderTransform;

            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo saveInfo = base.GetSaveInfoData();

            saveInfo.Center = (Sytazo.Storage.Standard.Point)RotationCenter;
            saveInfo.Start = this.StartAngle;
            saveInfo.End = EndAngle;

            return saveInfo;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Only values present in the save data overwrite the current ones; missing values keep
            // the defaults or earlier settings.
            if (saveInfo.Center != null)
            {
                RotationCenter = (Point)saveInfo.Center;
            }

            if (saveInfo.Start.HasValue == true)
            {
                StartAngle = saveInfo.Start.Value;
            }

            if (saveInfo.End.HasValue == true)
            {
                EndAngle = saveInfo.End.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }
        #endregion

        /// <summary>
        /// 将黑板上的坐标转换到当前图形上.
        /// </summary>
        /// <param name="point">黑板上的点坐标.</param>
        /// <returns>转换后的点坐标.</returns>
        public Point TransformPointBoardToOwner(Point point)
        {
            if (!(Owner is Element owner))
            {
                throw new ArgumentException("Owner isn't element!");
            }

            // The outline's top-left is subtracted here and added in TransformPointOwnerToBoard
            // with the same GetExternalBounds(true) call. A point therefore round-trips as long as
            // the bounds do not change between the calls.
            Rect orginalBounds = owner.Outline.GetExternalBounds(true);
            return new Point(point.X - orginalBounds.X, point.Y - orginalBounds.Y);
        }

        /// <summary>
        /// 将图形上的坐标转换到黑板上.
        /// </summary>
        /// <param name="point">图形上的点坐标.</param>
        /// <returns>转换后的点坐标.</returns>
        public Point TransformPointOwnerToBoard(Point point)
        {
            if (!(Owner is Element owner))
            {
                throw new ArgumentException("Owner isn't element!");
            }

            Rect orginalBounds = owner.Outline.GetExternalBounds(true);
            return new Point(point.X + orginalBounds.X, point.Y + orginalBounds.Y);
        }
    }
}
