/*
 * Walks every node of an iterator into one StreamGeometry with a Nonzero fill rule, so the
 * same-wound tips and connections merge into a single ink shape, then freezes it and reports its
 * bounds.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 由笔迹节点生成笔迹的填充几何
    /// </summary>
    internal static class StrokeRenderer
    {
        /// <summary>
        /// 生成冻结的几何与它的外接矩形；没有点时几何为空、矩形为 <see cref="Rect.Empty"/>。
        /// <paramref name="includeTiming"/> 不参与计算，节点只带位置与压感。
        /// </summary>
        public static void CalcGeometryAndBounds(StrokeNodeIterator iterator, DrawingAttributes drawingAttributes,
            bool includeTiming, out Geometry geometry, out Rect bounds)
        {
            var streamGeometry = new StreamGeometry { FillRule = FillRule.Nonzero };
            // The context must be closed by the using block before the geometry is frozen or its
            // bounds are read.
            using (StreamGeometryContext context = streamGeometry.Open())
            {
                for (int i = 0; i < iterator.Count; i++)
                {
                    iterator[i].AddToGeometry(context);
                }
            }

            // Freezing makes the geometry read-only, so it can be used on threads other than the
            // one that built it.
            streamGeometry.Freeze();
            geometry = streamGeometry;
            bounds = iterator.Count == 0 ? Rect.Empty : streamGeometry.Bounds;
        }
    }
}
