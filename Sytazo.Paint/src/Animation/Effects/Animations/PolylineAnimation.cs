/*
 * Animates an element along straight segments through an ordered point list. Points is the
 * editable source, and UpdatePath turns it into a single figure in the inherited Path just before
 * the storyboard is built and just before saving. Restoring reads the points back out of the saved
 * path.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Linq;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 折线动画.
    /// </summary>
    public class PolylineAnimation : PathAnimation
    {
        #region 公开属性

        /// <summary>
        /// 折线的点集.
        /// </summary>
        public PointCollection Points
        {
            get { return points; }
        }

        private readonly PointCollection points;

        #endregion

        #region 构造方法

        internal PolylineAnimation()
        {
            this.points = new PointCollection();
        }

        /// <summary>
        /// 初始化折线动画.
        /// </summary>
        /// <param name="owner">折线所附属的图形.</param>
        public PolylineAnimation(UIElement owner) : base(owner)
        {
            this.points = new PointCollection();
        }

        #endregion

        #region 重写方法

        protected override void InitializeStoryboard()
        {
            this.UpdatePath();
            base.InitializeStoryboard();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            this.UpdatePath();
            return base.GetSaveInfoData();
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            base.SetSaveInfoData(saveInfo);

            var points = Sytazo.Paint.Framework.GeometryHelper.GetPoints(this.Path);

            // Points is readonly, so it is emptied and refilled in place from the restored path's
            // points.
            this.Points.Clear();

            points.ForEach(p =>
            {
                this.Points.Add(p);
            });
        }

        #endregion

        #region 私有方法

        private void UpdatePath()
        {
            this.Path.Figures.Clear();

            // With no points the path stays empty, so a figure without a start point is never
            // created.
            if (!this.Points.Any())
            {
                return;
            }

            // The figure starts at the first point, and the segment lists every point, the first
            // one included. Repeating the first point only adds a zero-length first step.
            PathFigure pathFigure = new PathFigure { StartPoint = this.Points.First() };
            pathFigure.Segments.Add(new PolyLineSegment
            {
                Points = this.Points,
            });

            this.Path.Figures.Add(pathFigure);
        }

        #endregion
    }
}
