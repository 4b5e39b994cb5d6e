/*
 * Accumulates points into a single-figure PathGeometry backed by one PolyLineSegment, so a
 * polyline can be grown point by point and started over after Reset. The geometry is created
 * lazily on the first Add. Later Adds append to the same segment, which changes the geometry
 * object already handed out through Geometry. Reset drops both objects, so the next Add builds a
 * new geometry and leaves earlier instances held by callers unchanged.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Framework
{
    // 工具：折线段生成器
    /* 基于 PolyLineSegment 重复构建折线几何图形 */
    public class PolyLineGeometryBuilder
    {
        #region 字段
        private PathGeometry _pathGeometry;
        private PolyLineSegment _lineSegment;
        private readonly bool _closed;
        #endregion

        #region 构造方法
        public PolyLineGeometryBuilder(bool closed = true)
        {
            _closed = closed;
        }
        #endregion

        #region 属性
        public Geometry Geometry { get => _pathGeometry; }
        /// <summary>
        /// True before the first Add and after Reset, when no segment exists.
        /// </summary>
        public bool IsEmpty { get => !(_lineSegment?.Points.Any() ?? false); }
        public bool Closed { get => _closed; }
        #endregion

        #region 重载方法
        public void Add(Point point)
        {
            if (_pathGeometry is null)
            {
                _lineSegment = new PolyLineSegment();
                // The first point becomes the figure's start point and is also added to the
                // segment below, so n Adds leave n points in the segment after the start point.
                _pathGeometry = new PathGeometry(
                    new PathFigureCollection
                    {
                        new PathFigure(point, new[] { _lineSegment }, Closed)
                    }
                );
            }
            _lineSegment.Points.Add(point);
        }

        /// <summary>
        /// The geometry and segment are dropped; Geometry is null until the next Add starts a new figure
        /// and segment.
        /// </summary>
        public void Reset()
        {
            _pathGeometry = null;
            _lineSegment = null;
        }
        #endregion
    }
}
