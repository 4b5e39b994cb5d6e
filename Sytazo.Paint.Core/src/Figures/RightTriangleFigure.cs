/*
 * Builds a right triangle from a drag. The right-angle vertex sits at the start's X and the end's
 * Y, and the other two vertices are the drag ends.
 */
namespace Sytazo.Paint.Figures
{
    using Sytazo.Windows.Storage;
    using System.Windows;

    /// <summary>
    /// 平面图形一直角三形
    /// </summary>
    [SavableTypeExport("RightTriangle", "RightTriangleFigure")]
    public class RightTriangleFigure : Triangle
    {
        /// <summary>
        /// 顶点,对应于SlidePoint数组的下标为0的值
        /// </summary>
        public SlidePoint Top
        {
            get { return Points[0]; }
            private set { Points[0] = value; }
        }

        public SlidePoint RightTriangle
        {
            get { return Points[1]; }
            private set { Points[1] = value; }
        }

        public SlidePoint Hypotenuse
        {
            get { return Points[2]; }
            private set { Points[2] = value; }
        }

        protected override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            // Top gets whichever drag end has the smaller Y. Example: start (0, 10) and end (5, 0)
            // give RightTriangle (0, 0), Top (5, 0) and Hypotenuse (0, 10).
            RightTriangle = new SlidePoint(startPoint.X, endPoint.Y);
            if (startPoint.Y > endPoint.Y)
            {
                Top = endPoint;
                Hypotenuse = startPoint;
            }
            else
            {
                Top = startPoint;
                Hypotenuse = endPoint;
            }
        }
    }
}
