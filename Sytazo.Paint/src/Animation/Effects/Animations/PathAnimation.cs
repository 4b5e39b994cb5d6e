/*
 * Moves an element along a PathGeometry by animating a translation layered over its existing
 * render transform. Subclasses fill Path. InitializeStoryboard puts the owner's current transform
 * and a new TranslateTransform in a group and drives the translation's X and Y from the path.
 * OnCompleted puts the saved transform back. GoToPlayedState treats path points as offsets from
 * the element's location, so it and BackToPreparingState can jump the element to its end position
 * and back without playing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 路径动画.
    /// </summary>
    public class PathAnimation : DirectAnimation, IAnimationState
    {
        #region 公开属性

        /// <summary>
        /// 获取路径几何.
        /// </summary>
        public PathGeometry Path
        {
            get { return path; }
        }

        #endregion

        #region 私有字段

        private readonly PathGeometry path;
        private Transform originalRenderTransform;
        /// <summary>
        /// Holds the location captured before playing or jumping; null means there is nothing to
        /// restore. InitializeStoryboard, GoToPlayedState and BackToPreparingState all share it.
        /// </summary>
        private Point? originalPoint;

        #endregion

        #region 构造方法

        internal PathAnimation()
        {
            this.path = new PathGeometry();
        }

        /// <summary>
        /// 初始化路径动画对象.
        /// </summary>
        /// <param name="owner">动画所归属的元素.</param>
        public PathAnimation(UIElement owner) : base(owner)
        {
            path = new PathGeometry();
        }

        #endregion

        #region 重写方法

        protected override void InitializeStoryboard()
        {
            // Only an Element owner is accepted, because its Location is recorded for later
            // restoring.
            if (!(Owner is Element element))
            {
                throw new ArgumentException("Owner isn't element!");
            }

            // 设置初始位置.
            this.originalPoint = element.Location;

            // 保存原有模板.
            this.originalRenderTransform = Owner.RenderTransform;

            // 设置动画模板.
            TranslateTransform animationRenderTransform = new TranslateTransform();

            // The original transform sits at index 0 and the translation at index 1, the index
            // both property paths below target. Reordering the children would leave both
            // animations pointing at the wrong transform.
            TransformGroup allRenderTransform = new TransformGroup();
            allRenderTransform.Children.Add(this.originalRenderTransform);
            allRenderTransform.Children.Add(animationRenderTransform);

            Owner.RenderTransform = allRenderTransform;

            // X and Y are read from the same geometry at the same progress, so the element follows
            // the curve instead of moving along each axis independently.
            DoubleAnimationUsingPath animationX = new DoubleAnimationUsingPath
            {
                PathGeometry = Path,
                Duration = Duration,
                Source = PathAnimationSource.X,
                AccelerationRatio = this.AccelerationRatio,
                DecelerationRatio = this.DecelerationRatio,
            };

            DoubleAnimationUsingPath animationY = new DoubleAnimationUsingPath
            {
                PathGeometry = Path,
                Duration = Duration,
                Source = PathAnimationSource.Y,
                AccelerationRatio = this.AccelerationRatio,
                DecelerationRatio = this.DecelerationRatio,
            };

            Storyboard.SetTarget(animationX, Owner);
            Storyboard.SetTargetProperty(animationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.X)"));

            Storyboard.SetTarget(animationY, Owner);
            Storyboard.SetTargetProperty(animationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));

            // Clearing first stops a rebuilt storyboard from also keeping the previous pair of
            // animations.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animationX);
            CustomStoryboard.Children.Add(animationY);
        }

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
            // Path is converted through Geometry to the storage path type, so subclasses that
            // regenerate Path must do so before calling this.
            saveInfo.Path = (Sytazo.Storage.Standard.Path)(Geometry)Path;

            return saveInfo;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // The old figures are removed before the saved geometry is added, and Path stays empty
            // when none was saved. Base data is applied afterwards.
            this.Path.Figures.Clear();

            if (saveInfo.Path != null)
            {
                this.Path.AddGeometry((Geometry)saveInfo.Path);
            }

            base.SetSaveInfoData(saveInfo);
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 回到准备状态（恢复动画之前的位置）
        /// </summary>
        public void BackToPreparingState()
        {
            if (this.originalPoint.HasValue)
            {
                if (this.Owner is Element element)
                {
                    // Only an Element owner is moved, but the saved point is cleared in either
                    // case.
                    element.Location = this.originalPoint.Value;
                }

                this.originalPoint = null;
            }
        }

        /// <summary>
        /// 进入播放状态（移动到动画结束后的位置）
        /// </summary>
        public void GoToPlayedState()
        {
            var points = GeometryHelper.GetPoints(this.Path).ToArray();

            if (points.Any())
            {
                if (this.Owner is Element element)
                {
                    // Only the first jump records the origin, so BackToPreparingState returns the
                    // element to where it was before any jump.
                    if (this.originalPoint.HasValue == false)
                    {
                        this.originalPoint = element.Location;
                    }

                    // The last path point is added to the current location. For example, at (100,
                    // 50) with a last point of (30, -10), the element lands on (130, 40).
                    double endX = element.Location.X + points.Last().X;
                    double endY = element.Location.Y + points.Last().Y;

                    element.Location = new Point(endX, endY);
                }
            }
        }

        #endregion
    }
}
