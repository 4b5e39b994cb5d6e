/*
 * Shapes are defined once as points inside a unit box and cached. On every drag each point is
 * stretched to the drag rectangle and moved to its start corner.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 内部由有限数量的点定义形状的图形
    /// </summary>
    public abstract class DefinedPointsFigure : PolygonFigureBase
    {
        [CanBeNull]
        private Point[] _definedPoints;

        /// <summary>
        /// 初始化 <see cref="DefinedPointsFigure"/> 类。
        /// </summary>
        /// <param name="pointCount">点集合的数量。此集合表示该图形的外观。此集合会被缓存。</param>
        protected DefinedPointsFigure(int pointCount) : base(pointCount, true)
        {
        }

        /// <summary>
        /// 获取该图形的内部点。
        /// </summary>
        /// <param name="size">该图形的长宽。</param>
        /// <returns>该图形的内部点。</returns>
        protected abstract Point[] GetDefinedPoints(double size);

        private Point[] DefinedPoints
        {
            // The points are built lazily at size 1 and kept for the object's life, so
            // GetDefinedPoints runs once per instance.
            get { return _definedPoints ?? (_definedPoints = GetDefinedPoints(1d)); }
        }

        /// <summary>
        /// 拖拽绘制该图形。当拖拽鼠标时会触发该函数，直到抬起为止。
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        protected sealed override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            // A drag with almost no width or height leaves the previous points unchanged.
            if (Math.Abs(startPoint.X - endPoint.X) < 0.001 || Math.Abs(startPoint.Y - endPoint.Y) < 0.001)
                return;

            var matrix = default(Matrix);
            var delta = endPoint - startPoint;
            // default(Matrix) is the identity, and scaling then translating maps the unit box onto
            // the drag. For example, with start (10,20) and end (30,60) the delta is (20,40), so a
            // defined point (0.5,1) becomes (10,40) and then (20,60). Dragging up or left gives a
            // negative scale, which mirrors the shape.
            matrix.Scale(delta.X, delta.Y);
            matrix.Translate(startPoint.X, startPoint.Y);

            for (var i = 0; i < Points.Count; i++)
            {
                Points[i] = matrix.Transform(DefinedPoints[i]);
            }
        }
    }
}
