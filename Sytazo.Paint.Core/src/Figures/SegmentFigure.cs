/*
 * Draws a line segment with a small closed loop at each end, and is marked with SavableTypeExport
 * under Segment and SegmentFigure. For each end, GetPoint1 and GetPoint2 take candidates from
 * PointsCompute.DistancePoint for the segment's line, that end and Thickness. They reject any
 * candidate for which IsMiddlePoint is true. Each end loop is a pair of arcs out to the chosen
 * point and back.
 */
namespace Sytazo.Paint.Figures
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Collections.Generic;
    using Sytazo.Algorithm.MathLibrary;
    using Sytazo.Windows.Storage;
    using Sytazo.Windows.Input;
    using Sytazo.IO;

    /// <summary>
    /// 平面图形：线段
    /// </summary>
    [SavableTypeExport("Segment", "SegmentFigure")]
    public class SegmentFigure : LineFigureBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public SegmentFigure()
            : base(2)
        {
        }

        /// <summary>
        /// 绘图图形
        /// </summary>
        protected override void DrawGeometry(StreamGeometryContext context)
        {
            // Coincident ends give no direction, so nothing is drawn and the helpers, which build
            // a Line from the two points, are not called.
            if (this.StartPoint == this.EndPoint)
            {
                //无图形
                return;
            }

            SlidePoint Point1 = GetPoint1(StartPoint, EndPoint);
            SlidePoint Point2 = GetPoint2(StartPoint, EndPoint);

            context.BeginFigure(StartPoint, true, true);
            context.LineTo(EndPoint, true, true);

            context.BeginFigure(StartPoint, true, true);
            // The radii are 1 with isLargeArc true. When the chord is longer than 2, WPF scales
            // the radii up until the arc reaches its end point, so each pair of arcs forms a
            // circle through the segment end and the chosen point.
            context.ArcTo(Point1, new SlideSize(1, 1), 0, true, SweepDirection.Clockwise, true, true);
            context.ArcTo(StartPoint, new SlideSize(1, 1), 0, true, SweepDirection.Clockwise, true, true);
            context.BeginFigure(EndPoint, true, true);
            context.ArcTo(Point2, new SlideSize(1, 1), 0, true, SweepDirection.Clockwise, true, true);
            context.ArcTo(EndPoint, new SlideSize(1, 1), 0, true, SweepDirection.Clockwise, true, true);
        }

        #region Private methods

        private SlidePoint GetPoint1(SlidePoint startPoint, SlidePoint endPoint)
        {
            //直线方程的实例
            Sytazo.Algorithm.MathLibrary.Line factor = new Algorithm.MathLibrary.Line(startPoint, endPoint);

            IEnumerable<SlidePoint> point = PointsCompute.DistancePoint(factor, startPoint, Thickness).Select(x => (SlidePoint)x).Where(pt => PointsCompute.IsMiddlePoint(startPoint, endPoint, pt) == false);

            // Returns the first remaining candidate; if every candidate is rejected, a default
            // SlidePoint is returned instead.
            foreach (SlidePoint item in point)
            {
                return item;
            }

            return new SlidePoint();
        }

        private SlidePoint GetPoint2(SlidePoint startPoint, SlidePoint endPoint)
        {
            //直线方程的实例
            Sytazo.Algorithm.MathLibrary.Line factor = new Algorithm.MathLibrary.Line(startPoint, endPoint);

            IEnumerable<SlidePoint> Points = PointsCompute.DistancePoint(factor, endPoint, Thickness).Select(x => (SlidePoint)x).Where(pt => PointsCompute.IsMiddlePoint(startPoint, endPoint, pt) == false);

            foreach (SlidePoint item in Points)
            {
                return item;
            }

            return new SlidePoint();
        }
        #endregion

        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            SlideRect rect = new SlideRect(StartPoint, EndPoint);
            // The padding is one and a half times Thickness on each side, for example 6 for
            // Thickness 4, which leaves room for the end loops.
            double HalfThickness = Thickness * 3 / 2;
            return new SlideRect(new SlidePoint(rect.Location.X - HalfThickness, rect.Location.Y - HalfThickness), new SlidePoint(rect.BottomRight.X + HalfThickness, rect.BottomRight.Y + HalfThickness));

        }
    }
}
