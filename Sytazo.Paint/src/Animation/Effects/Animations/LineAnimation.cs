/*
 * Specializes the polyline animation into a straight move between two points kept at indices 0 and
 * 1 of the inherited Points collection. Initialize creates those two slots, and the StartPoint and
 * EndPoint setters write through to them. The polyline base then turns Points into the path that
 * is played and saved.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 直线动画.
    /// </summary>
    public class LineAnimation : PolylineAnimation, IAnimationAnnotation
    {
        #region 公开属性

        /// <summary>
        /// 获取是否支持预览.
        /// </summary>
        bool IAnimationAnnotation.IsSupportPreview
        {
            get { return isSupportPreview; }
        }

        /// <summary>
        /// 获取或设置直线动画的起始位置.
        /// </summary>
        public Point StartPoint
        {
            get { return this.startPoint; }

            set
            {
                // An equal value is ignored, so no notification fires and Points is left alone. A
                // new value is mirrored into Points[0] so the next path rebuild uses it.
                if (this.startPoint != value)
                {
                    this.startPoint = value;
                    this.Points[0] = value;
                    this.OnPropertyChanged("StartPoint");
                }
            }
        }

        /// <summary>
        /// 获取或设置直线动画的终点位置.
        /// </summary>
        public Point EndPoint
        {
            get { return this.endPoint; }

            set
            {
                if (this.endPoint != value)
                {
                    this.endPoint = value;
                    this.Points[1] = value;
                    this.OnPropertyChanged("EndPoint");
                }
            }
        }

        readonly bool isSupportPreview = true;
        private Point startPoint;
        private Point endPoint;

        #endregion

        #region 构造方法

        internal LineAnimation()
        {
            Initialize();
        }

        /// <summary>
        /// 初始化直线动画对象.
        /// </summary>
        /// <param name="owner">动画所归属的元素.</param>
        public LineAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        #endregion

        #region 重写方法

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            base.SetSaveInfoData(saveInfo);

            // The base has just refilled Points from the restored path. The backing fields are
            // copied directly, so no notification is raised and nothing is written back. This
            // requires the restored path to yield at least two points.
            this.startPoint = this.Points[0];
            this.endPoint = this.Points[1];
        }

        #endregion

        #region 私有方法

        private void Initialize()
        {
            // Both points start at (0,0), so a new line has two coincident points until the
            // setters move them.
            this.Points.Add(this.StartPoint);
            this.Points.Add(this.EndPoint);
        }

        #endregion
    }
}
