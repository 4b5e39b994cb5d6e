/*
 * Base for outlines made of straight segments through Points. Drawing starts one figure at the
 * first point and adds a polyline through the rest, closed when IsClose is set. Hit testing
 * interpolates along the edges, and a helper reports vertex winding. The closed flag is saved
 * under its own key after the base data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Serialization;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// <see cref="PointBasedFigure"/>的所有闭合图形（由线段构成的）派生类的公共基类
    /// </summary>
    public abstract class PolygonFigureBase : FillablePointBasedFigure
    {
        /// <summary>
        /// 获取或设置当前图形是否为闭合图形
        /// </summary>
        public bool IsClose { get; set; }

        protected PolygonFigureBase(int pointCount, bool isClose = true)
            : base(pointCount)
        {
            IsClose = isClose;
        }

        protected override void DrawGeometry(StreamGeometryContext context)
        {
            var startPoint = Points[0];
            // Requires at least one point. With a single point, Skip(1) is empty and the figure
            // has no segments.
            context.BeginFigure(startPoint, true, IsClose);
            // 兼容 Points.Count < 2 的情况
            context.PolyLineTo(Points.Skip(1).ToArray(), true, true);
        }

        /// <summary>
        /// Appending the first point again covers the edge back to the start. Points A, B, C are
        /// interpolated as A, B, C, A.
        /// </summary>
        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            // 在关键的点之间插入额外的点以优化命中测试结果
            return PointInterpolation.GetInterpolatedPoints(Points.Concat(Points.Take(1)), 2);
        }

        /// <summary>
        /// 判断当前多边形顶点是否是顺时针（顺序）
        /// </summary>
        protected bool ArePolygonPointsInClockwiseOrder()
        {
            double result = 0;

            for (int i = 0; i < Points.Count; ++i)
            {
                var lhs = Points[i];
                var rhs = Points[(i + 1) % Points.Count];

                // Each term pairs one vertex with the next, wrapping at the end. For screen points
                // (0, 0), (10, 0), (10, 10) the terms are 0, 0 and 100, so the sum is 100.
                result += (lhs.X - rhs.X) * (rhs.Y + lhs.Y);
            }

            // A positive sum means the vertices turn clockwise as seen with y pointing down, like
            // the example above. No points gives 0, which counts as not clockwise.
            return result > 0;
        }

        /// <summary>
        /// 获取多边形图形相关数据
        /// </summary>
        public override SaveInfo GetObjectData()
        {
            var info = base.GetObjectData();
            info.SetBoolean("IsClosed", IsClose);
            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);
            // Read after the base data. When the key is missing, the constructor's value is kept.
            IsClose = info.GetBoolean("IsClosed", IsClose);
        }
    }
}
