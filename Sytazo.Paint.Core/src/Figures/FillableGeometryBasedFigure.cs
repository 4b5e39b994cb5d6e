/*
 * Adds a fill colour to rectangle-region figures and saves and loads it after the base class's own
 * values.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 可填充颜色的，基于矩形区域的图形。
    /// </summary>
    public abstract class FillableGeometryBasedFigure : GeometryBasedFigure, IBackgroundColor
    {
        /// <summary>
        /// 构造函数。欲使用此构造函数，子类必须实现 
        /// <see cref="GeometryBasedFigure.UpdateInnerGeometry" /> 函数。
        /// </summary>
        /// <param name="startPoint">起点坐标</param>
        /// <param name="endPoint">终点坐标</param>
        protected FillableGeometryBasedFigure(SlidePoint startPoint, SlidePoint endPoint) : base(startPoint, endPoint) { }

        /// <summary>
        /// 构造函数。
        /// </summary>
        protected FillableGeometryBasedFigure()
        {
        }

        /// <summary>
        /// 图形的背景色
        /// </summary>
        public Color BackgroundColor
        {
            // Casting to Shape reaches the real Fill, because FigureBase hides Fill with a member
            // that throws. The getter assumes a SolidColorBrush, which the FigureBase constructor
            // and this setter both provide.
            get { return ((SolidColorBrush) ((Shape) this).Fill).Color; }
            set { ((Shape) this).Fill = new SolidColorBrush(value); }
        }

        /// <summary>
        /// 获取该对象的序列化信息。
        /// </summary>
        /// <returns>该对象的序列化信息。</returns>
        public override SaveInfo GetObjectData()
        {
            // The base runs first, so thickness, colour, points and transform are already in info
            // before the fill is added.
            var info = base.GetObjectData();

            info.SetBackgroundColor(BackgroundColor);

            return info;
        }

        /// <summary>
        /// 根据序列化信息设置对象。
        /// </summary>
        /// <param name="info">序列化信息。</param>
        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);

            // A missing saved colour falls back to transparent, the same fill FigureBase sets in
            // its constructor.
            BackgroundColor = info.GetBackgroundColor(Colors.Transparent);
        }
    }
}
