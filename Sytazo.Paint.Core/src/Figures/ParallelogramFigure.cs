/*
 * Stores a parallelogram as four points in perimeter order: top-left, top-right, bottom-right,
 * bottom-left. The inherited polygon drawing therefore connects them as one closed outline.
 * Dragging derives the corners from the drag's bounding box, with the top edge shifted left and
 * the bottom edge shifted right by a fifth of the width.
 */
using System.Windows;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 平行四边形
    /// </summary>
    [Sytazo.Windows.Storage.SavableTypeExport("Parallelogram", "ParallelogramFigure")]
    public class ParallelogramFigure : PolygonFigureBase
    {

        /// <summary>
        /// 左上角坐标
        /// </summary>
        public Sytazo.Paint.Figures.SlidePoint TopLeft
        {
            get
            {
                return this.Points[0];
            }
            private set
            {
                this.Points[0] = value;
            }
        }

        /// <summary>
        /// 右上角坐标
        /// </summary>
        public Sytazo.Paint.Figures.SlidePoint TopRight
        {
            get
            {
                return this.Points[1];
            }
            private set
            {
                this.Points[1] = value;
            }
        }

        /// <summary>
        /// 左下角坐标
        /// </summary>
        public Sytazo.Paint.Figures.SlidePoint BottomLeft
        {
            get
            {
                // BottomLeft is index 3 and BottomRight is index 2, which keeps the points in
                // walking order around the outline.
                return this.Points[3];
            }
            private set
            {
                this.Points[3] = value;
            }
        }

        /// <summary>
        /// 右下角坐标
        /// </summary>
        public Sytazo.Paint.Figures.SlidePoint BottomRight
        {
            get
            {
                return this.Points[2];
            }
            private set
            {
                this.Points[2] = value;
            }
        }

        public ParallelogramFigure()
            : base(4)
        {
        }

        protected override void OnDraggingDrawing(Sytazo.Paint.Figures.SlidePoint startPoint, Sytazo.Paint.Figures.SlidePoint endPoint)
        {
            this.TopLeft = startPoint;
            // Start (0, 0) and end (100, 50) give top-left (0, 0), top-right (80, 0), bottom-right
            // (100, 50) and bottom-left (20, 50). The top and bottom edges are both 80 long, so
            // the sides stay parallel.
            this.TopRight = new Sytazo.Paint.Figures.SlidePoint(startPoint.X + (endPoint.X - startPoint.X) * 4 / 5, startPoint.Y);
            this.BottomLeft = new Sytazo.Paint.Figures.SlidePoint(startPoint.X + (endPoint.X - startPoint.X) / 5, endPoint.Y);
            this.BottomRight = endPoint;
        }
    }
}
