/*
 * Snaps a rectangle's center to the centers of other elements. ComputeAlignmentsOverride turns
 * each usable element into two lines: a horizontal line through its center spanning its width, and
 * a vertical line spanning its height. Lines at the same Position are then merged into one wider
 * line. The static Align finds, on each axis, the center line closest to the rectangle's center
 * within the threshold. It returns the offset plus copies of the matching lines, stretched over
 * the moved rectangle. SlideCenterAligner reuses it.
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
    /// 使指定的元素和其他元素的中心对齐。
    /// </summary>
    public class ElementCenterAligner : PositionAligner
    {
        /// <summary>
        /// Exposes the base group internally under the same name, as the bounds aligner does.
        /// </summary>
        internal new AlignmentLineGroup AlignmentLineGroup
        {
            get { return base.AlignmentLineGroup; }
        }

        protected override AlignmentLineGroup ComputeAlignmentsOverride(
            Slide slide, IEnumerable<Element> leftElements)
        {
            // y
            Dictionary<double, Tuple<double, double>> hDict = new Dictionary<double, Tuple<double, double>>();
            // x
            Dictionary<double, Tuple<double, double>> vDict = new Dictionary<double, Tuple<double, double>>();

            // The sequence is lazy: GetElementAlignmentLines runs for each element as the loop
            // enumerates it.
            var result = leftElements.SelectMany(GetElementAlignmentLines);

            foreach (var i in result)
            {
                // Position comes from lines whose points were rounded to two decimals, so centers
                // that agree after rounding share a dictionary key.
                var p = i.Position;
                if (i.Orientation == Orientation.Horizontal)
                {
                    Tuple<double, double> hBounds;
                    // 获得水平对齐线
                    if (hDict.TryGetValue(p, out hBounds))
                    {
                        // Elements (0,0,100,40) and (200,10,60,20) both have center Y 20, so their
                        // lines, 0..100 and 200..260, merge into one line from 0 to 260.
                        double left = (i.PointMin.X < hBounds.Item1) ? i.PointMin.X : hBounds.Item1;
                        double right = (i.PointMax.X > hBounds.Item2) ? i.PointMax.X : hBounds.Item2;

                        if (!Nearly.Equals(left, hBounds.Item1, 1e-05)
                            || !Nearly.Equals(right, hBounds.Item2, 1e-05))
                        {
                            hDict[p] = new Tuple<double, double>(left, right);
                        }
                    }
                    else
                    {
                        // Each element line already has length, so unlike the bounds aligner no
                        // zero-length filter follows.
                        hDict[p] = new Tuple<double, double>(i.PointMin.X, i.PointMax.X);
                    }
                }
                else
                {
                    Tuple<double, double> vBounds;
                    // 获得垂直对齐线
                    if (vDict.TryGetValue(p, out vBounds))
                    {
                        double top = (i.PointMin.Y < vBounds.Item1) ? i.PointMin.Y : vBounds.Item1;
                        double bottom = (i.PointMax.Y > vBounds.Item2) ? i.PointMax.Y : vBounds.Item2;

                        if (!Nearly.Equals(top, vBounds.Item1, 1e-05)
                            || !Nearly.Equals(bottom, vBounds.Item2, 1e-05))
                        {
                            vDict[p] = new Tuple<double, double>(top, bottom);
                        }
                    }
                    else
                    {
                        vDict[p] = new Tuple<double, double>(i.PointMin.Y, i.PointMax.Y);
                    }
                }
            }

            // Lines are rebuilt from the merged spans, and the constructor rounds their points
            // again.
            var hLines = hDict.Select(pair => new AlignmentLine(new Point(pair.Value.Item1, pair.Key), new Point(pair.Value.Item2, pair.Key)));
            var vLines = vDict.Select(pair => new AlignmentLine(new Point(pair.Key, pair.Value.Item1), new Point(pair.Key, pair.Value.Item2)));

            return new AlignmentLineGroup(hLines.Union(vLines));
        }

        private static IEnumerable<AlignmentLine> GetElementAlignmentLines(Element element)
        {
            // Elements implementing IAlignmentBounds supply their own bounds; all others fall back
            // to TransformedBounds.
            Rect bounds =
                (element as IAlignmentBounds)?.GetAlignmentBounds()
                    ?? element.TransformedBounds();

            // 检查 bounds 可用性
            if (!double.IsNaN(bounds.X)
                && !double.IsNaN(bounds.Y)
                && !double.IsNaN(bounds.Width)
                && !double.IsNaN(bounds.Height)
                && !double.IsInfinity(bounds.X)
                && !double.IsInfinity(bounds.Y)
                && !double.IsInfinity(bounds.Width)
                && !double.IsInfinity(bounds.Height))
            {
                // There is no width or height check here. A zero-width element gives its
                // horizontal center line two equal points, and the AlignmentLine constructor
                // throws.
                var p = bounds.Center();
                yield return new AlignmentLine(new Point(bounds.Left, p.Y), new Point(bounds.Right, p.Y));
                yield return new AlignmentLine(new Point(p.X, bounds.Top), new Point(p.X, bounds.Bottom));
            }
        }

        /// <summary>
        /// 开始对该元素执行对齐判定，并对元素执行对齐转换。
        /// </summary>
        /// <param name="bounds">需要对齐的元素的边界</param>
        public override AlignResult Align(Rect bounds)
        {
            // Uses this aligner's group and threshold; the offsets are returned, not applied.
            return Align(this.AlignmentLineGroup, AlignThreshold, bounds);
        }

        /// <summary>
        /// 比较给定的矩形的中心和系统内的备选对齐线，获得最佳对齐。
        /// </summary>
        /// <param name="lineGroup">对齐线集合</param>
        /// <param name="threshold">对齐阈值</param>
        /// <param name="bounds">需要对齐的矩形的边界</param>
        /// <returns>返回需要补偿的偏移量和对齐调用与的对齐线</returns>
        public static AlignResult Align(AlignmentLineGroup lineGroup, double threshold, Rect bounds)
        {
            // 补偿的对齐阈值，只通过比 threshold 更小的数更新
            var horThreshold = threshold;
            // horThreshold tracks horizontal movement against vertical lines, and verThreshold
            // tracks vertical movement against horizontal lines.
            var verThreshold = threshold;

            var bc = bounds.Center();

            // 最小偏移量
            double offsetX = 0, offsetY = 0;

            // 最小偏移的对齐线
            var horLines = new List<AlignmentLine>();
            // Here horLines holds horizontal lines and verLines holds vertical ones, the reverse
            // of the bounds aligner's naming.
            var verLines = new List<AlignmentLine>();


            // 遍历其他元素的对齐线
            foreach (var line in lineGroup.HorizontalLines)
            {
                // Only the center is compared, with one test per line, and AlignTolerance replaces
                // the fixed 0.625. Otherwise selection works as in the bounds aligner: a clearly
                // closer line resets the list and sets offsetY = line.Position - bc.Y. Lines near
                // the best distance and under the threshold join the list.
                var d = RoundAbs(line.Position, bc.Y);
                if (d < verThreshold && !Nearly.Equals(d, verThreshold, AlignTolerance))
                {
                    verThreshold = d;

                    offsetY = line.Position - bc.Y;
                    horLines.Clear();
                }

                if (Nearly.Equals(d, verThreshold, AlignTolerance) && d < threshold)
                {
                    horLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }
            }

            foreach (var line in lineGroup.VerticalLines)
            {
                var d = RoundAbs(line.Position, bc.X);
                if (d < horThreshold && !Nearly.Equals(d, horThreshold, AlignTolerance))
                {
                    horThreshold = d;

                    offsetX = line.Position - bc.X;
                    verLines.Clear();
                }

                if (Nearly.Equals(d, horThreshold, AlignTolerance) && d < threshold)
                {
                    verLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }
            }


            // 补偿偏移量
            bounds.Offset(offsetX, offsetY);

            // The center is recomputed from the moved copy, so the stretched lines pass through
            // the new center.
            bc = bounds.Center();

            for (var i = 0; i < horLines.Count; i++)
            {
                var line = horLines[i];
                var lp = line.Position;
                // Union throws beyond its epsilon, so the same Threshold is checked first. A line
                // that is not near the moved center is reported without being stretched.
                if (Math.Abs(lp - bc.Y) < AlignmentDataCollection.Threshold)
                {
                    line.Union(new AlignmentLine(new Point(bounds.Left, bc.Y), new Point(bounds.Right, bc.Y)), AlignmentDataCollection.Threshold);
                }
            }

            for (var i = 0; i < verLines.Count; i++)
            {
                var line = verLines[i];
                var lp = line.Position;
                if (Math.Abs(lp - bc.X) < AlignmentDataCollection.Threshold)
                {
                    line.Union(new AlignmentLine(new Point(bc.X, bounds.Top), new Point(bc.X, bounds.Bottom)), AlignmentDataCollection.Threshold);
                }
            }

            // verLines, the vertical lines, go with the X offset, and horLines with the Y offset.
            return new AlignResult(new SingleAlignResult((offsetX), verLines),
                                   new SingleAlignResult((offsetY), horLines));
        }
    }
}
