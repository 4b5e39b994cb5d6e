/*
 * A polygon built from an arbitrary point collection, open or closed. It cannot be drawn by
 * dragging, so instances come from the point constructor or the parameterless private one.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 组合图形
    /// </summary>
    [Sytazo.Windows.Storage.SavableTypeExport("Polygon", "PolygonFigure")]
    public class PolygonFigure : PolygonFigureBase
    {
        /// <summary>
        /// 隐藏默认构造函数，这是因为依旧需要当前点集数量
        /// </summary>
        private PolygonFigure()
            : base(0)
        {

        }

        /// <summary>
        /// 按照点集构造一个图形实例
        /// </summary>
        public PolygonFigure(System.Collections.Generic.ICollection<Sytazo.Paint.Figures.SlidePoint> points, bool isClose = true)
            : base(points.Count, isClose)
        {
            // Whatever entries the base created for the count are cleared and replaced by the
            // given points, in order.
            this.Points.Clear();
            this.Points.AddRange(points);
        }

        /// <summary>
        /// 拖拽绘制
        /// </summary>
        protected override void OnDraggingDrawing(Sytazo.Paint.Figures.SlidePoint startPoint, Sytazo.Paint.Figures.SlidePoint endPoint)
        {
            // Dragging has no way to define an arbitrary vertex list, so it is rejected.
            throw new NotSupportedException();
        }
    }
}
