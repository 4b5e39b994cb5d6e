/*
 * Defines the presenter hierarchy. Callers draw through the non-generic Draw, which the generic
 * subclass casts to its data type and forwards to OnRender. BoardPoint lets the host map data
 * coordinates to drawing coordinates and defaults to the identity mapping.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    [DebuggerDisplay("AlignmentPoint: Point={Point,nq}")]
    internal sealed class AlignmentPoint : AlignmentData
    {
        public Point Point { get; }

        public AlignmentPoint(Point point)
        {
            Point = point;
        }
    }

    /// <summary>
    /// 辅助线路的呈现器，表示从他接收辅助线路数据并绘制辅助线路唯一的方法。
    /// </summary>
    public abstract class AlignmentPresenter
    {
        internal abstract void Draw(DrawingContext dc, AlignmentData data);

        /// <summary>
        /// 获取或设置坐标点转换方法，使得能够考虑到容器的偏移消除差异。
        /// </summary>
        protected internal Func<double, double, Point> BoardPoint { get; internal set; } =
            (x, y) => new Point(x, y);
    }

    /// <summary>
    /// 表示给定泛型类型辅助线路的呈现器，并实现了绘制辅助线路唯一的方法和坐标转换方法。
    /// </summary>
    ///
    /// <typeparam name="T">
    /// 辅助线路的数据类型语义对象。
    /// </typeparam>
    public abstract class AlignmentPresenter<T> : AlignmentPresenter where T : AlignmentData
    {
        protected abstract void OnRender(DrawingContext dc, T data);

        internal sealed override void Draw(DrawingContext dc, AlignmentData data)
        {
            // Data of a type other than T makes this cast throw InvalidCastException, so each
            // presenter must receive only its own data type.
            this.OnRender(dc, (T) data);
        }
    }
}
