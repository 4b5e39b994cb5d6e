/*
 * Draws a wavy line from StartPoint to EndPoint as a chain of arcs of radius Thickness, each
 * advancing 2·Thickness along the line, with the sweep direction alternating. It is marked with
 * SavableTypeExport under WavyLine and WavyLineFigure.
 */
namespace Sytazo.Paint.Figures
{
    using System.Windows;
    using System.Windows.Media;
    using Sytazo.IO;
    using Sytazo.Windows.Input;
    using Sytazo.Windows.Storage;

    /// <summary>
    /// 平面图形：波浪线
    /// </summary>
    [SavableTypeExport("WavyLine", "WavyLineFigure")]
    public class WavyLineFigure : LineFigureBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public WavyLineFigure()
            : base(2)
        {
        }

        public SlideRect Bound
        {
            get;
            set;
        }

        #region FigureBase abstract methods

        /// <summary>
        /// 绘图图形
        /// </summary>
        protected override void DrawGeometry(StreamGeometryContext context)
        {
            // 两点之间总长度
            double length = (this.StartPoint - this.EndPoint).Length;
            // 计算弧线数量
            double arcCount = length / (Thickness * 2);
            // 每次递增量
            double increaseX = (this.EndPoint.X - this.StartPoint.X) * (Thickness * 2) / (length);
            double increaseY = (this.EndPoint.Y - this.StartPoint.Y) * (Thickness * 2) / length;
            // 弧线宽高
            SlideSize size = new SlideSize(this.Thickness, this.Thickness);
            context.BeginFigure(this.StartPoint, true, false);
            // arcCount can be fractional. The loop runs while i is below it, and the last step is
            // clamped to arcCount, so the final, shorter arc ends exactly at EndPoint. Example:
            // length 10 and Thickness 2 give arcCount 2.5 and arcs ending 4, 8 and 10 along the
            // line. Equal end points make arcCount NaN, so only the start is emitted.
            for (int i = 0; i < arcCount; i++)
            {
                SweepDirection direction = i % 2 == 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                double step = i + 1 < arcCount ? i + 1 : arcCount;
                SlidePoint endPoint = new SlidePoint(this.StartPoint.X + step * increaseX, this.StartPoint.Y + step * increaseY);
                context.ArcTo(endPoint, size, 360, false, direction, true, true);
            }
        }
        #endregion
    }
}
