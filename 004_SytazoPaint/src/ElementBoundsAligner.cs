/*
 * Snaps a rectangle's edges to the edges of other elements. ComputeAlignmentsOverride collects the
 * four corners of each usable element. It turns corners that share an exact Y into horizontal
 * guide lines and corners that share an exact X into vertical ones. The static Align compares the
 * rectangle's top and bottom with the horizontal lines and its left and right with the vertical
 * lines. On each axis it picks the smallest correction under the threshold. It returns that
 * correction with copies of the matching lines, stretched to also cover the moved rectangle.
 * SlideGridAligner reuses the static Align with its own lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 使指定的元素和其他元素的 Bounds 边界对齐。
    /// </summary>
    public class ElementBoundsAligner : PositionAligner
    {
        /// <summary>
        /// Hides the inherited member with an internal one that returns the same base group, so
        /// code in this assembly can read the lines this aligner uses.
        /// </summary>
        internal new AlignmentLineGroup AlignmentLineGroup
        {
            get { return base.AlignmentLineGroup; }
        }

        protected override AlignmentLineGroup ComputeAlignmentsOverride(
            Slide slide, IEnumerable<Element> leftElements)
        {
            // Enumerable.Union drops duplicate corners, so a corner shared by several elements is
            // counted once. The sequence is lazy and is only enumerated by the loop below.
            var points = leftElements.Aggregate(Enumerable.Empty<Point>(),
                                            (current, next) => current.Union(GetElementAlignmentPoints(next)));

            // 获得所有的对齐点

            // y, left & right boundary
            Dictionary<double, Tuple<double, double>> hDict = new Dictionary<double, Tuple<double, double>>();
            // x, top & bottom boundary
            Dictionary<double, Tuple<double, double>> vDict = new Dictionary<double, Tuple<double, double>>();

            // 获得所有的对齐线
            foreach (var p in points)
            {
                Tuple<double, double> hBounds;

                // 获得水平对齐线
                if (hDict.TryGetValue(p.Y, out hBounds))
                {
                    double left = (p.X < hBounds.Item1) ? p.X : hBounds.Item1;
                    double right = (p.X > hBounds.Item2) ? p.X : hBounds.Item2;

                    // The entry is replaced only when the span actually widened.
                    if (!Nearly.Equals(left, hBounds.Item1, 1e-05)
                        || !Nearly.Equals(right, hBounds.Item2, 1e-05))
                    {
                        hDict[p.Y] = new Tuple<double, double>(left, right);
                    }
                }
                else
                {
                    // A first corner opens a zero-length span, which survives only if a later
                    // corner on the same Y widens it.
                    hDict[p.Y] = new Tuple<double, double>(p.X, p.X);
                }

                Tuple<double, double> vBounds;

                // 获得垂直对齐线
                if (vDict.TryGetValue(p.X, out vBounds))
                {
                    double top = (p.Y < vBounds.Item1) ? p.Y : vBounds.Item1;
                    double bottom = (p.Y > vBounds.Item2) ? p.Y : vBounds.Item2;

                    if (!Nearly.Equals(top, vBounds.Item1, 1e-05)
                        || !Nearly.Equals(bottom, vBounds.Item2, 1e-05))
                    {
                        vDict[p.X] = new Tuple<double, double>(top, bottom);
                    }
                }
                else
                {
                    vDict[p.X] = new Tuple<double, double>(p.Y, p.Y);
                }
            }

            // 排除掉无效的对齐线
            var hLines = from x in hDict
                         where !Nearly.Equals(x.Value.Item1, x.Value.Item2, 1e-05)
                         select new AlignmentLine(new Point(x.Value.Item1, x.Key), new Point(x.Value.Item2, x.Key));

            // As with the horizontal spans, zero-length spans are skipped, because an
            // AlignmentLine built from two equal points would throw. Both queries are lazy and run
            // only when the group enumerates them.
            var vLines = from x in vDict
                         where !Nearly.Equals(x.Value.Item1, x.Value.Item2, 1e-05)
                         select new AlignmentLine(new Point(x.Key, x.Value.Item1), new Point(x.Key, x.Value.Item2));

            return new AlignmentLineGroup(hLines.Union(vLines));
        }

        /// <summary>
        /// 获得元素的对齐点
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static IEnumerable<Point> GetElementAlignmentPoints(Element element)
        {
            // Corners come from the element's transformed alignment bounds.
            Rect bounds = element.GetTransformedAlignmentBounds();

            // 检查 bounds 可用性
            if (!double.IsNaN(bounds.X)
                && !double.IsNaN(bounds.Y)
                && !double.IsNaN(bounds.Width)
                && !double.IsNaN(bounds.Height)
                && !double.IsInfinity(bounds.X)
                && !double.IsInfinity(bounds.Y)
                && !double.IsInfinity(bounds.Width)
                && !double.IsInfinity(bounds.Height)
                && !Nearly.Equals(bounds.Width, 0, 1)
                && !Nearly.Equals(bounds.Height, 0, 1))
            {
                // Reached only for finite bounds whose width and height are both outside a
                // tolerance of 1 around zero. Elements failing this contribute no corners, and
                // every edge that is yielded has a real length.
                yield return bounds.TopLeft;
                yield return bounds.TopRight;
                yield return bounds.BottomRight;
                yield return bounds.BottomLeft;
            }
        }

        /// <summary>
        /// 开始对该元素执行对齐判定，并对元素执行对齐转换。
        /// </summary>
        /// <param name="bounds">需要对齐的元素的边界</param>
        public override AlignResult Align(Rect bounds)
        {
            // Uses this aligner's group and threshold; the returned offsets are not applied here.
            return Align(this.AlignmentLineGroup, AlignThreshold, bounds);
        }

        /// <summary>
        /// 比较给定的矩形的四个（实际上是两对）边界和系统内的备选对齐线，获得最佳对齐。
        /// </summary>
        /// <param name="lineGroup">对齐线集合</param>
        /// <param name="threshold">对齐阈值</param>
        /// <param name="bounds">需要对齐的矩形的边界</param>
        /// <returns>返回需要补偿的偏移量和对齐调用与的对齐线</returns>
        public static AlignResult Align(AlignmentLineGroup lineGroup, double threshold, Rect bounds)
        {
            // 补偿的对齐阈值，只通过比 threshold 更小的数更新
            var horThreshold = threshold;
            // These hold the best distance so far on each axis. They start at the threshold, so
            // only lines closer than the threshold can win. They are named by the axis of
            // movement: verThreshold tracks vertical movement against horizontal lines.
            var verThreshold = threshold;

            // 最小偏移量
            double offsetX = 0, offsetY = 0;

            // 最小偏移的对齐线
            var verLines = new List<AlignmentLine>();
            // verLines collects horizontal lines, which decide vertical movement, and horLines
            // collects vertical lines.
            var horLines = new List<AlignmentLine>();

            // 遍历其他元素的对齐线
            foreach (var line in lineGroup.HorizontalLines)
            {
                // Suppose the distance from a line at 100 to a top edge at 103 comes out as 3 with
                // a threshold of 8. Since 3 is below 8 and not within 0.625 of it, the best
                // becomes 3, offsetY becomes 100 - 103 = -3, and earlier matches are dropped. The
                // next test then adds this line.
                var d = RoundAbs(line.Position, bounds.Top);
                if (d < verThreshold && !Nearly.Equals(d, verThreshold, 0.625))
                {
                    verThreshold = d;

                    // The offset is the signed raw difference, with negative meaning move up,
                    // while d only ranks the candidates.
                    offsetY = line.Position - bounds.Top;
                    verLines.Clear();
                }

                // Lines within 0.625 of the best distance are kept together, so several edges that
                // line up at once are all reported. The offset stays the one set by the first
                // winner.
                if (Nearly.Equals(d, verThreshold, 0.625) && d < threshold)
                {
                    verLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }

                // The same line is then tested against the bottom edge; whichever edge is closest
                // over all lines sets offsetY.
                d = RoundAbs(line.Position, bounds.Bottom);
                if (d < verThreshold && !Nearly.Equals(d, verThreshold, 0.625))
                {
                    verThreshold = d;

                    offsetY = line.Position - bounds.Bottom;
                    verLines.Clear();
                }

                if (Nearly.Equals(d, verThreshold, 0.625) && d < threshold)
                {
                    verLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }
            }

            foreach (var line in lineGroup.VerticalLines)
            {
                // Left and right edges are matched against the vertical lines in the same way,
                // setting offsetX.
                var d = RoundAbs(line.Position, bounds.Left);
                if (d < horThreshold && !Nearly.Equals(d, horThreshold, 0.625))
                {
                    horThreshold = d;

                    offsetX = line.Position - bounds.Left;
                    horLines.Clear();
                }

                if (Nearly.Equals(d, horThreshold, 0.625) && d < threshold)
                {
                    horLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }

                d = RoundAbs(line.Position, bounds.Right);
                if (d < horThreshold && !Nearly.Equals(d, horThreshold, 0.625))
                {
                    horThreshold = d;

                    offsetX = line.Position - bounds.Right;
                    horLines.Clear();
                }

                if (Nearly.Equals(d, horThreshold, 0.625) && d < threshold)
                {
                    horLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }
            }


            // 补偿偏移量
            bounds.Offset(offsetX, offsetY);

            // Rect is a struct, so the Offset above moved only this local copy. Each kept line is
            // a fresh copy, so widening it leaves the group's lines untouched. It is stretched to
            // also cover the moved rectangle's matching edge, with top checked before bottom.
            for (int i = 0; i < verLines.Count; i++)
            {
                var line = verLines[i];
                var lp = line.Position;
                if (Math.Abs(lp - bounds.Top) < AlignmentDataCollection.Threshold)
                {
                    // The rectangle's corners become a temporary line, which throws if the
                    // rectangle has zero width because both points are then equal.
                    line.Union(new AlignmentLine(bounds.TopLeft, bounds.TopRight), AlignmentDataCollection.Threshold);
                }
                else if (Math.Abs(lp - bounds.Bottom) < AlignmentDataCollection.Threshold)
                {
                    line.Union(new AlignmentLine(bounds.BottomLeft, bounds.BottomRight), AlignmentDataCollection.Threshold);
                }
            }

            for (int i = 0; i < horLines.Count; i++)
            {
                var line = horLines[i];
                var lp = line.Position;
                if (Math.Abs(lp - bounds.Left) < AlignmentDataCollection.Threshold)
                {
                    line.Union(new AlignmentLine(bounds.TopLeft, bounds.BottomLeft), AlignmentDataCollection.Threshold);
                }
                else if (Math.Abs(lp - bounds.Right) < AlignmentDataCollection.Threshold)
                {
                    line.Union(new AlignmentLine(bounds.TopRight, bounds.BottomRight), AlignmentDataCollection.Threshold);
                }
            }

            // The X result carries the vertical lines and the Y result the horizontal ones. When
            // no line is under the threshold, both offsets are 0 and both lists are empty.
            return new AlignResult(new SingleAlignResult((offsetX), horLines),
                                   new SingleAlignResult((offsetY), verLines));
        }
    }
}
