/*
 * Draws two parallel segments, one on each side of the line from StartPoint to EndPoint, each
 * offset by the figure's Thickness. Each draw recomputes the four offset endpoints into
 * PointsCollection, and the bounds come from the rendered geometry with a pen of that Thickness.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 平行线图形
    /// </summary>
    [Sytazo.Windows.Storage.SavableTypeExport("ParallelLine", "ParallelLineFigure")]
    public class ParallelLineFigure : LineFigureBase
    {
        /// <summary>
        /// 不参与承载的点集
        /// </summary>
        public Sytazo.Paint.Figures.SlidePoint[] PointsCollection
        {
            get;
            set;
        }

        public ParallelLineFigure()
            : base(2)
        {
            // Holds four points: entries 0 and 1 are one segment's endpoints, and entries 2 and 3
            // are the other's. DrawGeometry overwrites them on each call.
            this.PointsCollection = new Sytazo.Paint.Figures.SlidePoint[4];
        }

        protected override void DrawGeometry(System.Windows.Media.StreamGeometryContext context)
        {
            Vector Tranvector = new System.Windows.Vector(this.EndPoint.X - this.StartPoint.X, this.EndPoint.Y - this.StartPoint.Y);
            //逆时针旋转90度，得到旋转后向量
            System.Windows.Media.Matrix m = new System.Windows.Media.Matrix();
            m.Rotate(90);
            // A 90-degree rotation gives the direction perpendicular to the line. Vector (1, 0)
            // becomes (0, 1).
            System.Windows.Vector tranvectorAfterTran = System.Windows.Vector.Multiply(Tranvector,m);
            //等比例放大或缩小
            tranvectorAfterTran.Normalize();
            // Scaling the unit normal by Thickness sets each offset. Line (0, 0)-(10, 0) with
            // Thickness 3 gives offset (0, 3), so the segments are (0, -3)-(10, -3) and (0,
            // 3)-(10, 3), spaced 2·Thickness apart.
            tranvectorAfterTran = tranvectorAfterTran * this.Thickness * 1;

            double offsetX = tranvectorAfterTran.X;
            double offsetY = tranvectorAfterTran.Y;

            PointsCollection[0] = new Sytazo.Paint.Figures.SlidePoint(this.StartPoint.X - offsetX, this.StartPoint.Y - offsetY);
            PointsCollection[1] = new Sytazo.Paint.Figures.SlidePoint(this.EndPoint.X - offsetX, this.EndPoint.Y - offsetY);

            PointsCollection[2] = new Sytazo.Paint.Figures.SlidePoint(this.StartPoint.X + offsetX, this.StartPoint.Y + offsetY);
            PointsCollection[3] = new Sytazo.Paint.Figures.SlidePoint(this.EndPoint.X + offsetX, this.EndPoint.Y + offsetY);

            context.BeginFigure(PointsCollection[0], true, true);
            context.LineTo(PointsCollection[1], true, true);
            context.BeginFigure(PointsCollection[2], true, true);
            context.LineTo(PointsCollection[3], true, true);
        }

        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            // Render bounds with a Thickness-wide pen include the stroke width on top of the
            // geometry itself.
            var value = this.DefiningGeometry.GetRenderBounds(new System.Windows.Media.Pen(null, this.Thickness));
            return (SlideRect)value;
        }
    }
}
