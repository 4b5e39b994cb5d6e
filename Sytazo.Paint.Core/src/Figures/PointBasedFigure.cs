/*
 * Base for figures defined by an ordered list of points; a subclass draws into one shared
 * StreamGeometry by overriding DrawGeometry. DefiningGeometry rebuilds that geometry from the
 * current points on every read, so after changing points only InvalidateVisual is needed.
 * Transform, hit testing, saving and loading all work on the same Points list. Saving writes the
 * points into one string under the key Points, and loading replaces the whole list from that
 * string.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Sytazo.IO;

    /// <summary>
    /// 绘图图元，基本图形
    /// </summary>
    public abstract class PointBasedFigure : FigureBase
    {
        /// <summary>
        /// 流几何对象
        /// </summary>
        private readonly StreamGeometry _streamGeometry;

        protected abstract void DrawGeometry(StreamGeometryContext context);

        #region Construction

        /// <summary>
        /// 构造函数
        /// </summary>
        protected PointBasedFigure()
            : this(0)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pointsCount">结点数</param>
        protected PointBasedFigure(int pointsCount)
        {
            // Fills the list with pointsCount entries at negative infinity, so subclasses can
            // assign by index (Points[0], Points[1], ...) before any real position is known.
            Points = new List<SlidePoint>();
            for (int i = 0; i < pointsCount; i++)
            {
                Points.Add(new SlidePoint(double.NegativeInfinity, double.NegativeInfinity));
            }

            _streamGeometry = new StreamGeometry { FillRule = FillRule.Nonzero };
        }

        #endregion

        #region Private properties

        /// <summary>
        /// 结点集合
        /// </summary>
        protected List<SlidePoint> Points { get; private set; }

        #endregion

        #region FigureBase methods

        /// <summary>
        /// 获取Geometry，如果需要创建则在创建完成后后返回
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                // Opening the StreamGeometry discards its previous content, so each read redraws
                // the figure from the current points. The same instance is returned every time.
                using (StreamGeometryContext context = _streamGeometry.Open())
                {
                    this.DrawGeometry(context);    
                }
                _streamGeometry.FillRule = FillRule.Nonzero;

                return _streamGeometry;
            }
        }

        /// <summary>
        /// 获取设置碰撞检测点
        /// </summary>
        /// <returns>碰撞点集合</returns>
        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(System.Windows.UIElement relativeTo)
        {
            return this.Points;
        }

        /// <summary>
        /// 进行变换，此时传入图形不需要已经绘制完成
        /// </summary>
        public override void Transform(Matrix matrix)
        {
            for (int i = 0; i < this.Points.Count; i++)
            {
                SlidePoint point = this.Points[i];
                // Each point is replaced in place by its image under the matrix; the list keeps
                // its count and order.
                SlidePoint newPoint = (SlidePoint)matrix.Transform(point);
                this.Points[i] = newPoint;
            }

            this.InvalidateVisual();
        }

        /// <summary>
        /// 获取要保存的对象数据
        /// </summary>
        /// <returns>保存的对象数据</returns>
        public override Windows.Storage.SaveInfo GetObjectData()
        {
            Windows.Storage.SaveInfo info = base.GetObjectData();
            StringBuilder sb = new StringBuilder();

            foreach (SlidePoint i in this.Points)
            {
                // Each point is written with the invariant culture and followed by ';', so the
                // user's locale does not change the saved text.
                sb.AppendFormat("{0};", i.ToString(CultureInfo.InvariantCulture));
            }

            info.SetString("Points", sb.ToString());
            return info;
        }

        /// <summary>
        /// 设置对象
        /// </summary>
        /// <param name="info">对象数据</param>
        public override void SetObjectData(Windows.Storage.SaveInfo info)
        {
            string str = info.GetString("Points", string.Empty);
            // Dropping empty entries removes the one after the trailing ';'. The list is rebuilt
            // from the saved text, so its count follows the stored data, not the constructor, and
            // a missing key yields an empty list. Points are restored before base.SetObjectData
            // runs.
            var b = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(pointString => (SlidePoint)pointString.ToPoint());
            Points = b.ToList();
            base.SetObjectData(info);
        }

        #endregion
    }
}
