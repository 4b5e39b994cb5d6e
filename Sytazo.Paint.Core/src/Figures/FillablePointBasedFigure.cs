/*
 * Adds a fill colour to point-based figures and saves and loads it after the base class's own
 * data.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 本身基于给定点集合来定义自身形状的图形。
    /// </summary>
    public abstract class FillablePointBasedFigure : PointBasedFigure, IBackgroundColor
    {
        /// <summary>
        /// 初始化 <see cref="FillablePointBasedFigure"/> 类。
        /// </summary>
        protected FillablePointBasedFigure()
            : base(0)
        {
        }

        /// <summary>
        /// 初始化 <see cref="FillablePointBasedFigure"/> 类。
        /// </summary>
        protected FillablePointBasedFigure(int pointsCount)
            : base(pointsCount)
        {
        }

        /// <summary>
        /// 图形的背景色
        /// </summary>
        public Color BackgroundColor
        {
            // The cast to Shape bypasses the throwing Fill that FigureBase declares. A non-solid
            // brush set elsewhere through Shape would make the SolidColorBrush cast fail.
            get { return ((SolidColorBrush) ((Shape) this).Fill).Color; }
            set { ((Shape) this).Fill = new SolidColorBrush(value); }
        }

        /// <summary>
        /// 获取该对象的序列化信息。
        /// </summary>
        /// <returns>该对象的序列化信息。</returns>
        public override SaveInfo GetObjectData()
        {
            // The base data is written first, and the colour is added to the same info.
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

            // The base loads first. A missing colour defaults to transparent, which matches the
            // fill the FigureBase constructor sets.
            BackgroundColor = info.GetBackgroundColor(Colors.Transparent);
        }
    }
}
