/*
 * Animates an element along a curve built from an editable point collection and Bezier data. The
 * inherited path animation plays whatever Path holds. This class therefore rebuilds Path from
 * Points and Beziers just before the storyboard is built and just before save data is produced.
 * Between those moments, Path can lag behind edits to the points.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 曲线动画.
    /// </summary>
    public class CurveAnimation : PathAnimation, IAnimationAnnotation
    {
        #region 公开属性

        /// <summary>
        /// 获取点集.
        /// </summary>
        public PointCollection Points
        {
            get { return points; }
            private set { points = value; }
        }

        /// <summary>
        /// 获取贝塞尔信息.
        /// </summary>
        public BezierInfos Beziers
        {
            get { return beziers; }
            set { beziers = value; }
        }

        /// <summary>
        /// Each constructor replaces both fields with empty collections through Initialize, so
        /// neither is null after construction unless Beziers is later set to null from outside.
        /// </summary>
        private PointCollection points;
        private BezierInfos beziers;

        #endregion

        /// <summary>
        /// 获取是否支持预览.
        /// </summary>
        bool IAnimationAnnotation.IsSupportPreview
        {
            get { return isSupportPreview; }
        }

        readonly bool isSupportPreview = true;

        #region 构造方法

        internal CurveAnimation()
        {
            Initialize();
        }

        /// <summary>
        /// 初始化曲线动画对象.
        /// </summary>
        /// <param name="owner">动画所归属的元素.</param>
        public CurveAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        #endregion

        #region 重写方法

        protected override void InitializeStoryboard()
        {
            UpdatePath();
            base.InitializeStoryboard();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            this.UpdatePath();
            return base.GetSaveInfoData();
        }

        #endregion

        #region 私有方法

        private void Initialize()
        {
            this.Points = new PointCollection();
            this.Beziers = new BezierInfos();
        }

        private void UpdatePath()
        {
            // AddGeometry appends, so the figures are cleared first; without this, every rebuild
            // would stack another copy of the curve onto Path.
            this.Path.Figures.Clear();

            List<Point> points = this.Points.ToList();
            Geometry geometry = GeometryHelper.GetBezierGeometry(points, this.Beziers, false, true);

            this.Path.AddGeometry(geometry);
        }

        #endregion
    }
}
