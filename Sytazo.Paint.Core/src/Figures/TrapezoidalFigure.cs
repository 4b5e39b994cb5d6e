/*
 * Builds a trapezoid from a drag and is marked with SavableTypeExport under Trapezoidal and
 * TrapezoidalFigure. Its four points are stored in the order top left, top right, bottom right,
 * bottom left. The top edge lies at the start point's Y and covers the middle three fifths of the
 * drag's width. The bottom edge lies at the end point's Y and covers the full width.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Windows;
    using Sytazo.Windows.Storage;

    /// <summary>
    /// 平面直线图形：容器类为基类
    /// 定义直角梯形，且将其方位置正无特殊情况；
    /// 将矩形分为4份，让上区域边距占1/5（高），;
    /// 下区域边距占1/6（高），上边等于1/5（宽）；
    /// 下边等于初始点到目标点的x的距离的差距。
    /// 按顺时针进行进行笛卡尔坐标系的绘制点，
    /// 线条闭合绘制，且可由边不分绘制结束顶点
    /// 而超出范围退化为线条
    /// </summary>
    [SavableTypeExport("Trapezoidal","TrapezoidalFigure")]
    public class TrapezoidalFigure : PolygonFigureBase
    {
        /// <summary>
        /// 定义顶角
        /// </summary>
        public SlidePoint TopLeft
        {
            get { return this.Points[0]; }
            private set { this.Points[0] = value; }
        }

        /// <summary>
        /// 定义顶右点
        /// </summary>
        public SlidePoint TopRight
        {
            get { return this.Points[1]; }
            private set { this.Points[1] = value; }
        }

        /// <summary>
        /// 定义左下点
        /// </summary>
        public SlidePoint BottomLeft
        {
            get { return this.Points[3]; }
            private set { this.Points[3] = value; }
        }

        /// <summary>
        /// 定义结束点的退化长方形的右下点
        /// </summary>
        public SlidePoint BottomRight
        {
            get { return this.Points[2]; }
            private set { this.Points[2] = value; }
        }

        public TrapezoidalFigure() : base(4,true){}

        /// <summary>
        /// 重构拖动绘制，拖动不再经过鼠标绘制通过计算，
        /// 也就是说绘制四点的时候没有延续性，在下一帧直接跳至下一点（手绘为代表）
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        protected override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            //鼠标点击位置的定义
            double width = Math.Abs(startPoint.X - endPoint.X)/5;
            // The two branches give the same shape whichever way the drag runs. Example: start (0,
            // 0) and end (100, 50) give width 20, a top edge from (20, 0) to (80, 0) and a bottom
            // edge from (0, 50) to (100, 50). Dragging from (100, 0) to (0, 50) yields the same
            // four points. With equal X values the width is 0, so the figure collapses to a
            // vertical line.
            if (endPoint.X > startPoint.X)
            {
                this.TopLeft = new SlidePoint(startPoint.X + width, startPoint.Y);
                this.TopRight = new SlidePoint(startPoint.X + 4 * width, startPoint.Y);
                this.BottomRight = endPoint;
                this.BottomLeft = new SlidePoint(startPoint.X, endPoint.Y);
            }
            else
            {
                this.TopLeft = new SlidePoint(startPoint.X - 4 * width, startPoint.Y);
                this.TopRight = new SlidePoint(startPoint.X - width, startPoint.Y);
                this.BottomRight = new SlidePoint(startPoint.X, endPoint.Y);
                this.BottomLeft = endPoint;
            }
        }
    }
}
