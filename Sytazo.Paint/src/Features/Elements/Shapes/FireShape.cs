/*
 * Renders a flame from two stream geometries: the outer body with the shape's Fill, then the inner
 * heart with the same pen.
 */
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Windows.Media;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 火焰
    /// </summary>
    internal class FireShape : ShapeFromStream
    {
        /// <summary>
        /// 中间心形的填充画刷
        /// </summary>
        private static SolidColorBrush FireHeartBrush => BrushCreator.GetOrCreate("#4CFFFFFF");


        protected override void OnRender(DrawingContext drawingContext)
        {

            RefreshPen(DefaultPen);

            drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[0]);
            // 根据底板填充色决定是否填充中间的心形，
            var fill = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : FireHeartBrush; 
            drawingContext.DrawGeometry(fill, DefaultPen, Geometries[1]);
        }

        public FireShape(ShapeType shapeType) : base(shapeType)
        {
        }
    }
}
