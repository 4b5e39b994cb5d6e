/*
 * Computes a snap offset that makes the gaps between a moving rectangle and its neighbours match
 * gaps already present among other element bounds, once for the horizontal and once for the
 * vertical axis. Align runs SingleAlign for each axis with selectors that map the main axis to
 * Left/Right or Top/Bottom and the cross axis to the other pair, plus corner selectors used to
 * place spacing markers. For each axis, SingleAlign either centres the rectangle between one left
 * and one right neighbour or matches its gap to a gap found between neighbours, and it collects
 * AlignmentSpacing markers. A null offset becomes an empty SingleAlignResult.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint
{
    public class ElementSpacingAligner : LengthAligner
    {
        public override AlignResult Align(Rect bounds)
        {
            List<AlignmentData> horizontalDataList, verticalDataList;
            double? horizontalOffset, verticalOffset;

            #region 计算水平方向上的对齐

            SingleAlign(bounds, Orientation.Horizontal, r => r.Left, r => r.Right, r => r.Top, r => r.Bottom, r => r.TopLeft, r => r.BottomLeft, r => r.TopRight, r => r.BottomRight, out horizontalOffset, out horizontalDataList);

            #endregion
            
            #region 计算垂直方向上的对齐

            SingleAlign(bounds, Orientation.Vertical, r => r.Top, r => r.Bottom, r => r.Left, r => r.Right, r => r.TopLeft, r => r.TopRight, r => r.BottomLeft, r => r.BottomRight, out verticalOffset, out verticalDataList);

            #endregion

            return new AlignResult(horizontalOffset != null ? new SingleAlignResult(horizontalOffset.Value, horizontalDataList) : new SingleAlignResult(), verticalOffset != null ? new SingleAlignResult(verticalOffset.Value, verticalDataList) : new SingleAlignResult());
        }

        /// <summary>
        /// The out offset is the signed shift along the main axis, where positive moves toward
        /// larger coordinates; it stays null when nothing snaps, and the list holds the markers to
        /// draw.
        /// </summary>
        private void SingleAlign(Rect bounds, Orientation orientation, Func<Rect, double> boundsMin, Func<Rect, double> boundsMax, Func<Rect, double> boundsFilterMin, Func<Rect, double> boundsFilterMax, Func<Rect, Point> boundsMinPoint1, Func<Rect, Point> boundsMinPoint2, Func<Rect, Point> boundsMaxPoint1, Func<Rect, Point> boundsMaxPoint2, out double? singleOffset, out List<AlignmentData> singleDataList)
        {
            singleOffset = null;
            singleDataList = new List<AlignmentData>();

            // 过滤掉与当前元素垂直方向上无交集的元素
            List<Rect> rectList = ElementBoundsList.Where(x => boundsFilterMin(x) < boundsFilterMax(bounds) + AlignThreshold && boundsFilterMax(x) > boundsFilterMin(bounds) - AlignThreshold && !(boundsMin(x) < boundsMin(bounds) && boundsMax(x) > boundsMin(bounds) || boundsMin(x) < boundsMax(bounds) && boundsMax(x) > boundsMax(bounds))).ToList().ToList();

            // 按距离远近排序
            rectList.Sort((rect1, rect2) => RectSpaceComparison(bounds, rect1, rect2, boundsMin, boundsMax));

            // 过滤出左侧或上方的元素
            List<Rect> leftRectList = rectList.Where(x => boundsMax(x) < boundsMin(bounds) + AlignThreshold).ToList();

            // 过滤出右侧或下方的元素
            List<Rect> rightRectList = rectList.Where(x => boundsMin(x) > boundsMax(bounds) - AlignThreshold).ToList();

            // minSpace and maxSpace hold the matched gap on the left (or top) side and the right
            // (or bottom) side; each stays null until its side matches. Both side lists keep the
            // nearest-first order of rectList.
            double? minSpace = null, maxSpace = null;

            // With exactly one neighbour on each side, the rectangle is centred if the two gaps
            // differ by less than twice the threshold. Example: a left gap of 10, a right gap of
            // 14 and a threshold above 2 give offset 2, making both gaps 12.
            if (leftRectList.Count == 1 && rightRectList.Count == 1)
            {
                var minOffset = boundsMin(bounds) - boundsMax(leftRectList.First());
                var maxOffset = boundsMin(rightRectList.First()) - boundsMax(bounds);

                if (Math.Abs(minOffset - maxOffset) < (AlignThreshold + AlignThreshold))
                {
                    singleOffset = (maxOffset - minOffset) / 2;

                    var space = (maxOffset + minOffset) / 2;

                    minSpace = space;
                    maxSpace = space;
                }
            }
            else
            {
                // Otherwise neighbours are taken nearest first; a rect that counts on both sides
                // or on neither, which the threshold makes possible, is skipped.
                foreach (var rect in rectList)
                {
                    bool isLeft = boundsMax(rect) < boundsMin(bounds) + AlignThreshold;
                    bool isRight = boundsMin(rect) > boundsMax(bounds) - AlignThreshold;

                    if (isLeft != isRight)
                    {
                        double boundsSpace = isLeft ? boundsMin(bounds) - boundsMax(rect) : boundsMin(rect) - boundsMax(bounds);

                        // Reset for each neighbour: a candidate gap must be closer than this to
                        // boundsSpace to count, and the bound shrinks as better matches appear.
                        double minDifference = AlignThreshold;

                        // 计算出左侧元素间的距离
                        if (minSpace == null)
                        {
                            int firstIndex = singleDataList.Count;
                            // Each farther left rect i is compared with nearer ones. Walking pos
                            // from i-1 toward 0 widens the gap from i, the walk stops at the first
                            // gap of at least boundsSpace, and pos++ then points back at that
                            // rect. If no gap gets that large, the gap to rect 0 is used.
                            for (int i = 1; i < leftRectList.Count; i++)
                            {
                                double space = double.NegativeInfinity;

                                int pos;
                                for (pos = i - 1; space < boundsSpace && pos >= 0; pos--)
                                {
                                    space = boundsMin(leftRectList[pos]) - boundsMax(leftRectList[i]);
                                }
                                pos++;

                                var difference = Math.Abs(space - boundsSpace);

                                // A match better by more than AlignTolerance discards the markers
                                // this block has added and restarts minSpace from it.
                                if (difference < minDifference - AlignTolerance)
                                {
                                    minDifference = difference;
                                    singleDataList.RemoveRange(firstIndex, singleDataList.Count - firstIndex);
                                    minSpace = null;
                                }

                                // Matches within AlignTolerance of the best are all kept as
                                // markers, and the offset follows the latest one. For a left
                                // neighbour the shift is space - boundsSpace: a gap of 18 against
                                // a spacing of 20 gives +2, which widens the gap to 20.
                                if (difference < minDifference + AlignTolerance)
                                {
                                    if (minSpace == null) minSpace = space;

                                    singleOffset = isLeft ? space - boundsSpace : boundsSpace - space;

                                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(leftRectList[i]), boundsMaxPoint2(leftRectList[i]), boundsMinPoint1(leftRectList[pos]), boundsMinPoint2(leftRectList[pos])));
                                }
                            }
                        }

                        // 计算出右侧元素间的距离
                        if (maxSpace == null)
                        {
                            int firstIndex = singleDataList.Count;
                            // Same search among the right neighbours, measuring from the max edge
                            // of a nearer rect to the min edge of rect i.
                            for (int i = 1; i < rightRectList.Count; i++)
                            {
                                double space = double.NegativeInfinity;

                                int pos;
                                for (pos = i - 1; space < boundsSpace && pos >= 0; pos--)
                                {
                                    space = boundsMin(rightRectList[i]) - boundsMax(rightRectList[pos]);
                                }
                                pos++;

                                var difference = Math.Abs(space - boundsSpace);

                                if (difference < minDifference - AlignTolerance)
                                {
                                    minDifference = difference;
                                    singleDataList.RemoveRange(firstIndex, singleDataList.Count - firstIndex);
                                    maxSpace = null;
                                }

                                if (difference < minDifference + AlignTolerance)
                                {
                                    if (maxSpace == null) maxSpace = space;

                                    singleOffset = isLeft ? space - boundsSpace : boundsSpace - space;

                                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(rightRectList[pos]), boundsMaxPoint2(rightRectList[pos]), boundsMinPoint1(rightRectList[i]), boundsMinPoint2(rightRectList[i])));
                                }
                            }
                        }

                        // Stop once both sides have a matched gap.
                        if (minSpace != null && maxSpace != null) break;
                    }
                }
            }

            // 对齐左侧元素间的距离
            if (minSpace == null && maxSpace != null && leftRectList.Count == 1)
            {
                var rect = leftRectList.First();
                var space = boundsMin(bounds) - boundsMax(rect);
                if (Math.Abs(space - maxSpace.Value) < AlignThreshold)
                {
                    minSpace = space;
                    singleOffset = maxSpace.Value - space;
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(rect), boundsMaxPoint2(rect), boundsMinPoint1(bounds), boundsMinPoint2(bounds)));
                }
            }

            // 对齐右侧元素间的距离
            if (maxSpace == null && minSpace != null && rightRectList.Count == 1)
            {
                var rect = rightRectList.First();
                var space = boundsMin(rect) - boundsMax(bounds);
                if (Math.Abs(space - minSpace.Value) < AlignThreshold)
                {
                    maxSpace = space;
                    singleOffset = space - minSpace.Value;
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(bounds), boundsMaxPoint2(bounds), boundsMinPoint1(rect), boundsMinPoint2(rect)));
                }
            }

            // 获取最终结果

            if (minSpace != null)
            {
                // Marker between bounds and the nearest left neighbour whose gap is within the
                // threshold of minSpace; FirstOrDefault yields default(Rect) when none matches,
                // and then no marker is added.
                var rect = leftRectList.FirstOrDefault(m => Math.Abs(boundsMin(bounds) - boundsMax(m) - minSpace.Value) < AlignThreshold);
                if (rect != default(Rect))
                {
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(rect), boundsMaxPoint2(rect), boundsMinPoint1(bounds), boundsMinPoint2(bounds)));
                }
            }

            if (maxSpace != null)
            {
                // The same lookup on the right side against maxSpace.
                var rect = rightRectList.FirstOrDefault(m => Math.Abs(boundsMin(m) - boundsMax(bounds) - maxSpace.Value) < AlignThreshold);
                if (rect != default(Rect))
                {
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(bounds), boundsMaxPoint2(bounds), boundsMinPoint1(rect), boundsMinPoint2(rect)));
                }
            }

            // A matched gap within AlignTolerance of zero means the rectangles touch, so this axis
            // is dropped, offset and markers alike.
            if (minSpace != null && Math.Abs(minSpace.Value) < AlignTolerance || maxSpace != null && Math.Abs(maxSpace.Value) < AlignTolerance)
            {
                singleOffset = null;
                singleDataList.Clear();
            }
        }

        /// <summary>
        /// Orders rects by the distance from their nearer edge to bounds; distances within twice
        /// the threshold are tied. Example: distances 3 and 7 with a threshold of 3 compare as 0.
        /// </summary>
        private int RectSpaceComparison(Rect bounds, Rect rect1, Rect rect2, Func<Rect, double> boundsMin, Func<Rect, double> boundsMax)
        {
            var difference1 = Math.Min(Math.Abs(boundsMin(rect1) - boundsMax(bounds)), Math.Abs(boundsMax(rect1) - boundsMin(bounds)));
            var difference2 = Math.Min(Math.Abs(boundsMin(rect2) - boundsMax(bounds)), Math.Abs(boundsMax(rect2) - boundsMin(bounds)));

            if (difference1 < difference2 - AlignThreshold - AlignThreshold) return -1;
            if (difference1 > difference2 + AlignThreshold + AlignThreshold) return 1;
            return 0;
        }
    }
}
