/*
 * Snaps a dragged group of 3D geometry elements to edges of stationary 3D elements, using their
 * projected 2D edges. PrepairCore must run before Align. It fills two edge tables grouped by
 * direction and stores each moving edge as offsets from its group's outer bounds. Align re-places
 * every moving edge at the proposed bounds location, and GetAlign finds the nearest parallel
 * static edge under the threshold in each direction group. CalculateMinEdgeAlign decides whether
 * centers or endpoints are paired. The closest candidate overall supplies the snap offset, and
 * every candidate that passed is reported as alignment data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Elements.Geometry3D;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示一个三维元素辐条对齐执行器，对齐相同方向和角度的辐条
    /// </summary>
    public class Element3DEdgeAligner : AlignerBase
    {
        // 在三维场景中辐条之间的对齐不应太敏感，所以需要更宽松的阈值来筛选潜在可对齐的辐条 
        private const double Threshold3DEdgeAlign = 10;

        /// <summary>
        /// Static edges grouped by direction. Each key is the direction of the first edge stored
        /// under it, and later edges join the first key they are parallel to. The table is cleared
        /// and refilled on every PrepairCore call.
        /// </summary>
        private readonly Dictionary<EdgeDirection, List<Edge>> _staticElementsInfo;
        /// <summary>
        /// Moving edges grouped the same way. Their StartOffset and EndOffset are relative to the
        /// moving group's bounds, so Align can place them at any location.
        /// </summary>
        private readonly Dictionary<EdgeDirection, List<Edge>> _operatingElementsInfo;

        /// <summary>
        /// 初始化<see cref="Element3DEdgeAligner"/>引用对象。
        /// </summary>
        public Element3DEdgeAligner()
        {
            _staticElementsInfo = new Dictionary<EdgeDirection, List<Edge>>();
            _operatingElementsInfo = new Dictionary<EdgeDirection, List<Edge>>();
        }
        
        /// <summary>
        /// 收集元素主对齐方向集。
        /// </summary>
        protected override void PrepairCore(
            Slide slide,
            ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            //收集3DElement方向信息
            CollectEdgeInfo(staticElements, _staticElementsInfo);
            CollectEdgeInfo(operatingElements, _operatingElementsInfo);

            base.PrepairCore(slide, staticElements, operatingElements);
        }

        /// <summary>
        /// 执行对齐动作。
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            // Holds one candidate per moving edge that found a static edge under the threshold,
            // paired with its distance.
            var aligned = new List<(double distance, EdgeAlignDatum datum)>();
            // 取移动元素编辑信息
            //对每条编辑信息与端元素编辑信息求距离
            foreach (var mKey in _operatingElementsInfo.Keys)
            {
                foreach (var mEdge in _operatingElementsInfo[mKey])
                {
                    // Example: bounds.Location (200,80) and an edge StartOffset (20,20) place the
                    // moving edge start at (220,100) inside GetAlign.
                    var align = GetAlign(bounds.Location, mKey, mEdge);
                    if (align != null)
                    {
                        aligned.Add(align.Value);
                    }
                }
            }

            if (aligned.Any())
            {
                // OrderBy is a stable sort, so when distances are equal the earliest collected
                // candidate supplies the offset.
                var first = aligned.OrderBy(x => x.distance).First().datum;
                var offset = first.CalculateAlignOffset();
                // All candidates, not only the nearest, are passed on as alignment data in the
                // result.
                var sData = aligned.Select(x => x.datum.StaticEdge);
                var mData = aligned.Select(x => x.datum.MovingEdge);
                return new AlignResult(
                    new SingleAlignResult(offset.X, sData),
                    new SingleAlignResult(offset.Y, mData));
            }

            // With no candidate, both axis results are empty.
            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }

        private (double distance, EdgeAlignDatum datum)? GetAlign(Point location, EdgeDirection mKey, Edge mEdge)
        {
            // Holds the best match of each static direction group, keyed by distance. A later
            // group with exactly the same distance is dropped.
            var alignments = new Dictionary<double, EdgeAlignDatum>();
            //静态元素同方向
            foreach (var sKey in _staticElementsInfo.Keys
                         .Where(x => EdgeDirection.IsParallel(x, mKey)))
            {
                // Keyed by distance, so when static edges tie only the first one met is kept.
                var alignment = new Dictionary<double, EdgeAlignDatum>();
                foreach (var sEdge in _staticElementsInfo[sKey])
                {
                    //求移动元素辐条起止点坐标
                    var mOffset = location + mEdge.StartOffset;
                    var mOffset2 = location + mEdge.EndOffset;
                    var result = CalculateMinEdgeAlign(sEdge.Start, sEdge.End, mOffset, mOffset2);
                    if (!alignment.ContainsKey(result.distance))
                    {
                        alignment.Add(result.distance, result.datum);
                    }
                }

                // This is never empty: each group list is created holding one edge, and the first
                // edge always enters the empty dictionary.
                var nearest = alignment.Keys.OrderBy(x => x).ToArray().First();
                // The comparison is strict, so a gap of exactly Threshold3DEdgeAlign (10) does not
                // snap.
                if (nearest < Threshold3DEdgeAlign)
                {
                    if (!alignments.ContainsKey(nearest))
                    {
                        alignments.Add(nearest, alignment[nearest]);
                    }
                }
            }

            if (alignments.Any())
            {
                // The entries are ordered by distance, so this is the smallest distance across
                // groups; every entry here already passed the
                // threshold.
                var first = alignments.OrderBy(x => x.Key).First();
                if (first.Key < Threshold3DEdgeAlign)
                {
                    return new(first.Key, first.Value);
                }
            }

            // Null means no parallel static edge came within the threshold, and Align then skips
            // this moving edge.
            return null;
        }

        /// <summary>
        /// Rebuilds the table from scratch. It clears the table, then projects each line of every
        /// non-expanding Geometry3DElement to 2D and groups it by direction. Other element types
        /// add no edges, but they still count toward the outer bounds used for the offsets.
        /// </summary>
        private static void CollectEdgeInfo(ICollection<Element> elements,
            Dictionary<EdgeDirection, List<Edge>> dictionary)
        {
            dictionary.Clear();

            //外部包围盒,都放成二维坐标
            var bounds = elements.GetOutlineExternalBounds(false);
            // Offsets are measured from this bounds corner, so Align can move a whole group by
            // supplying a new location.
            var location = bounds.Location;

            foreach (var element in elements.OfType<Geometry3DElement>()
                         .Where(x => !x.Geometry.IsExpanding))
            {
                foreach (var edge in element.Geometry.Lines)
                {
                    //求出辐条三维坐标
                    var start3D = edge.Start3D;
                    var end3D = edge.End3D;
                    // The world transform is fetched for each line. An identity matrix leaves the
                    // 3D points as they are.
                    var transform = Visual3DHelper.GetWorldTransform(element.Viewport3D.Content);
                    if (transform != System.Windows.Media.Media3D.Matrix3D.Identity)
                    {
                        start3D = transform.Transform(start3D);
                        end3D = transform.Transform(end3D);
                    }

                    //求出辐条二维顶点
                    var viewport3D = element.Viewport3D;
                    var offset = viewport3D.GetVisualOffset();
                    // The 2D points are translated from the viewport into the element's space,
                    // then shifted by the element's Location.
                    var start = viewport3D.TranslatePoint(edge.Start + offset, element);
                    var end = viewport3D.TranslatePoint(edge.End + offset, element);
                    start.Offset(element.Location.X, element.Location.Y);
                    end.Offset(element.Location.X, element.Location.Y);
                    //以辐条start点求距离
                    var edgeInfo = new Edge(end3D - start3D, start, end, start - location, end - location);

                    // 辐条方向为 2D 方向与 3D 深度方向的组合，因为相同方向才能比较
                    var direction = new EdgeDirection(edgeInfo.Direction3D, edgeInfo.Direction);

                    //依据相同辐条位置进行存储
                    var isAdd = false;
                    // This is a linear scan because grouping uses the IsParallel tolerance rather
                    // than key equality. The first parallel key wins, so the grouping depends on
                    // enumeration order.
                    foreach (var key in dictionary.Keys)
                    {
                        if (EdgeDirection.IsParallel(key, direction))
                        {
                            dictionary[key].Add(edgeInfo);
                            isAdd = true;
                            break;
                        }
                    }

                    //如果没有相同辐条位置存储
                    if (isAdd == false)
                    {
                        // A new group is keyed by this edge's own combined direction.
                        dictionary.Add(direction, new List<Edge> { edgeInfo });
                    }
                }
            }
        }
        /// <summary>
        /// Chooses the shortest of five pairings, checked in this order: centers, start/start,
        /// start/end, end/start, end/end. A later pairing must be strictly shorter to win, so a tie
        /// keeps the earlier one. Example: static edge (0,0)-(10,0) and moving edge (12,1)-(22,1).
        /// The centers are about 12.04 apart. Start/start also gives 12.04, which is a tie, so
        /// centers are kept. End/start gives about 2.24, so the result is End/Start at 2.24.
        /// </summary>
        private static (double distance, EdgeAlignDatum datum) CalculateMinEdgeAlign(Point sStart, Point sEnd,
            Point mStart, Point mEnd)
        {
            // 默认对齐中点对齐
            var distance = (MathHelper.Center(sStart, sEnd) - MathHelper.Center(mStart, mEnd)).Length;
            var sType = EdgeAlignType.Center;
            var mType = EdgeAlignType.Center;

            // 比较与其他点的距离，谁最短，则按谁的方式进行对齐
            double tmp;
            tmp = (sStart - mStart).Length;
            if (tmp < distance)
            {
                distance = tmp;
                sType = EdgeAlignType.Start;
                mType = EdgeAlignType.Start;
            }
            
            tmp = (sStart - mEnd).Length;
            if (tmp < distance)
            {
                distance = tmp;
                sType = EdgeAlignType.Start;
                mType = EdgeAlignType.End;
            }

            tmp = (sEnd - mStart).Length;
            if (tmp < distance)
            {
                distance = tmp;
                sType = EdgeAlignType.End;
                mType = EdgeAlignType.Start;
            }

            tmp = (sEnd - mEnd).Length;
            if (tmp < distance)
            {
                distance = tmp;
                sType = EdgeAlignType.End;
                mType = EdgeAlignType.End;
            }

            var sData = new EdgeAlignmentData(sStart, sEnd, sType);
            var mData = new EdgeAlignmentData(mStart, mEnd, mType);

            return (distance, new EdgeAlignDatum(sData, mData));
        }
    }


    /// <summary>
    /// Holds one projected edge. Direction3D is the world-space 3D direction and Direction is End
    /// minus Start in 2D. StartOffset and EndOffset place Start and End relative to the collecting
    /// group's bounds.
    /// </summary>
    internal struct Edge
    {
        public readonly System.Windows.Media.Media3D.Vector3D Direction3D;
        public readonly Vector Direction;
        public readonly Point Start;
        public readonly Point End;
        public readonly Vector StartOffset;
        public readonly Vector EndOffset;

        public Edge(System.Windows.Media.Media3D.Vector3D direction, Point start, Point end, Vector startOffset,
            Vector endOffset)
        {
            this.Direction3D = direction;
            // The 2D direction is derived here from the two points rather than passed in.
            this.Direction = end - start;
            this.Start = start;
            this.End = end;
            this.StartOffset = startOffset;
            this.EndOffset = endOffset;
        }
    }

    /// <summary>
    /// 表示辐条方向数据，记录朝向信息。
    /// </summary>
    internal struct EdgeDirection
    {
        /// <summary>
        /// 获取三维朝向向量。
        /// </summary>
        public readonly System.Windows.Media.Media3D.Vector3D Direction3D;
        /// <summary>
        /// 获取平面朝向向量。
        /// </summary>
        public readonly Vector Direction;
        public EdgeDirection(System.Windows.Media.Media3D.Vector3D direction3D, Vector direction)
        {
            Direction3D = direction3D;
            Direction = direction;
        }

        /// <summary>
        /// 用于判断两个方向向量是否处于同一方向（构成同一坐标系）。
        /// </summary>
        public static bool IsParallel(EdgeDirection x, EdgeDirection y)
        {
            // 计算两个三维方向向量的夹角。
            var angle3D = System.Windows.Media.Media3D.Vector3D.AngleBetween(x.Direction3D, y.Direction3D);
            // 计算两个平面方向向量的夹角。
            var angle = Vector.AngleBetween(x.Direction, y.Direction);
            // Vector3D.AngleBetween and Vector.AngleBetween return degrees. An angle within 1e-05
            // of 0 or 180 counts, so opposite directions also match.
            var equals3D = Sytazo.Windows.Mathematics.Nearly.Equals(angle3D, 0, 1e-05) || Sytazo.Windows.Mathematics.Nearly.Equals(angle3D, 180, 1e-05);
            var equals = Sytazo.Windows.Mathematics.Nearly.Equals(angle, 0, 1e-05) || Sytazo.Windows.Mathematics.Nearly.Equals(angle, 180, 1e-05);
            // It is enough for either the 3D directions or the 2D directions to be parallel.
            return equals3D || equals;
        }
    }

    /// <summary>
    /// 表示辐条坐内信息。
    /// </summary>
    internal class EdgeAlignDatum:Tuple<EdgeAlignmentData,EdgeAlignmentData>
    {
        /// <summary>
        /// Item1 holds the static edge and Item2 the moving edge, in the constructor's argument
        /// order.
        /// </summary>
        public EdgeAlignmentData StaticEdge => Item1;
        public EdgeAlignmentData MovingEdge => Item2;

        public EdgeAlignDatum(EdgeAlignmentData staticEdge, EdgeAlignmentData movingEdge) : base(staticEdge, movingEdge)
        {
        }
        /// <summary>
        /// 计算当前辐条吸附偏移量。
        /// </summary>
        public Vector CalculateAlignOffset() => StaticEdge.GetAlignPoint() - MovingEdge.GetAlignPoint();
    }

}
