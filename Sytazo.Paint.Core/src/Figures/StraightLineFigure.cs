/*
 * Draws a straight line from StartPoint to EndPoint, and is marked with SavableTypeExport under
 * StraightLine and StraightLineFigure.
 */
namespace Sytazo.Paint.Figures
{
    using System.Windows.Media;
    using Sytazo.IO;
    using Sytazo.Windows.Storage;

    /// <summary>
    /// 平面图形：直线
    /// </summary>
    [SavableTypeExport("StraightLine", "StraightLineFigure")]
    public class StraightLineFigure : LineFigureBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public StraightLineFigure()
            : base(2)
        {
        }
         
        /// <summary>
        /// 绘图图形
        /// </summary>
        protected override void DrawGeometry(StreamGeometryContext context)
        {
            // isClosed is true, so the figure closes back to StartPoint, which only retraces the
            // same segment.
            context.BeginFigure(StartPoint, true, true);
            context.LineTo(EndPoint, true, true);
        }
    }
}
