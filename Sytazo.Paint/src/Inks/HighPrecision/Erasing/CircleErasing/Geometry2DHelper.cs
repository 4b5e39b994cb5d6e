/*
 * Tests whether a point lies strictly inside a convex polygon by checking that it sits on the same
 * side of every edge, walking the vertices in order.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing
{
    /// <summary>
    /// 表示 Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing.Geometry2DHelper。
    /// </summary>
    internal static class Geometry2DHelper
    {
        /// <summary>
        /// 判定某点是否位于凸多边形的内部或外部。
        /// </summary>
        /// <remarks>
        /// 此方法，不包括边界，只对计算结果在于多边形的形状内部或者形状外部时有效。以下是该算法的实现思路：
        /// 将多边形的线段分解为一个个向量，然后计算到达当点的向量与这些多边形向量的叉积的正负性，
        /// 只会出现正或负两种情况（如果某条向量与待测点的向量方向相同，无法计算出正负性，仅其它向量有效）。
        /// 如果所有的有效正负性都相同时，则说明待测点在内部，否则在外部。
        /// </remarks>
        /// <param name="点">待测的点。</param>
        /// <param name="多边形的顶点集">构成多边形的线段的顶点。</param>
        /// <returns>如果待测点在多边形的内部时则为 true，否则表示在多边形外部。</returns>
        public static Boolean 求点是否在任意凸多边形内部算法(Point 点, Point[] 多边形的顶点集)
        {
            // Holds the side fixed by the first edge whose cross product is nonzero; it stays null
            // until such an edge appears.
            Boolean? thisSide = null;
            for (int i = 0; i < 多边形的顶点集.Length; i++)
            {
                int j = i + 1;
                // The last vertex pairs with vertex 0, so the closing edge is tested too.
                if (i == 多边形的顶点集.Length - 1)
                {
                    j = 0;
                }

                Point startPoint = 多边形的顶点集[i];
                Point endPoint = 多边形的顶点集[j];

                Vector ab = endPoint - startPoint;
                Vector am = 点 - startPoint;
                // The sign tells which side of the directed edge the point is on, and zero, a
                // point on that edge's line, is skipped. Example: square (0,0),(1,0),(1,1),(0,1)
                // and point (2,0.5): the first edge gives 0.5 and edge (1,0)→(1,1) gives −1, so
                // the result is false.
                Double crossResult = Vector.CrossProduct(ab, am);
                if (crossResult > 0.0)
                {
                    if (thisSide == null)
                    {
                        thisSide = true;
                    }
                    else if (!thisSide.Value)
                    {
                        return false;
                    }
                }
                else if (crossResult < 0.0)
                {
                    if (thisSide == null)
                    {
                        thisSide = false;
                    }
                    else if (thisSide.Value)
                    {
                        return false;
                    }
                }
            }

            // Also reached for an empty vertex array or when every cross product is zero.
            return true;
        }
    }
}
