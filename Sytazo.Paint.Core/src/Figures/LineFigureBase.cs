/*
 * Base for two-point line figures. Points[0] is the start and Points[1] is the end, dragging sets
 * both directly, and Length is their Euclidean distance. Hit testing interpolates between the
 * points, and the bounds are the rectangle spanned by the two points, widened by half the stroke.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 所有线段, 指射线和向量的图形基类
    /// </summary>
    /// <remarks>它的所有属性都是线性的</remarks>
    public abstract class LineFigureBase : PointBasedFigure
    {
        /// <summary>
        /// 起点
        /// </summary>
        public SlidePoint StartPoint
        {
            // Relies on Points holding at least two entries, which subclasses provide through the
            // pointCount passed to the constructor.
            get { return Points[0]; }
            set { Points[0] = value; }
        }

        /// <summary>
        /// 终点
        /// </summary>
        public SlidePoint EndPoint
        {
            get { return Points[1]; }
            set { Points[1] = value; }
        }

        /// <summary>
        /// 起点到终点的直角距离, 对直线或射线而言直角距离无意义
        /// </summary>
        public double Length
        {
            get { return (StartPoint - EndPoint).Length; }
        }

        protected LineFigureBase(int pointCount)
            : base(pointCount)
        {
        }

        protected override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            return PointInterpolation.GetInterpolatedPoints(Points, 2);
        }

        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            // The rectangle spanning both endpoints grows by half the Thickness on each side. Line
            // (0, 0)-(10, 0) with Thickness 2 yields the corners (-1, -1) and (11, 1).
            var baseBounds = new SlideRect(StartPoint, EndPoint);
            // 扩大线段的边际，以便视觉编辑效果更好地还原最终显示效果
            var larger = Thickness / 2.0; // 笔划一半大小
            return new SlideRect(new SlidePoint(baseBounds.Location.X - larger, baseBounds.Location.Y - larger),
                new SlidePoint(baseBounds.BottomRight.X + larger, baseBounds.BottomRight.Y + larger));
        }
    }
}
