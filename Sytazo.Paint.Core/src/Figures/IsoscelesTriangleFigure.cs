/*
 * Stores an isosceles triangle as three points in the order top, bottom-left, bottom-right.
 * Dragging places them from the drag's start and end points.
 */
namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 等腰三角形
    /// </summary>
    [Sytazo.Windows.Storage.SavableTypeExport("IsoscelesTriangle", "IsoscelesTriangleFigure")]
    public class IsoscelesTriangleFigure : Triangle
    {
        public Sytazo.Paint.Figures.SlidePoint Top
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

        public Sytazo.Paint.Figures.SlidePoint BottomLeft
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

        protected override void OnDraggingDrawing(Sytazo.Paint.Figures.SlidePoint startPoint, Sytazo.Paint.Figures.SlidePoint endPoint)
        {
            // The top vertex sits at the horizontal midpoint of the drag on the start row, and the
            // base lies on the end row. Start (0, 0) and end (10, 8) give top (5, 0), bottom-left
            // (0, 8) and bottom-right (10, 8). Dragging upward puts the apex below the base.
            this.Top = new Sytazo.Paint.Figures.SlidePoint(startPoint.X + (endPoint.X - startPoint.X) / 2, startPoint.Y);
            this.BottomLeft = new Sytazo.Paint.Figures.SlidePoint(startPoint.X, endPoint.Y);
            this.BottomRight = endPoint;
        }
    }
}
