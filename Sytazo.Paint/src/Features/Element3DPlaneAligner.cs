/*
 * Snaps a dragged group of 3D geometry elements so that a plane's projected center meets the
 * center of a stationary plane with a parallel normal. PrepairCore fills two tables that group
 * planes by normal direction, storing each moving plane's center and vertices as offsets from its
 * group's outer bounds. Align re-places each moving plane at the proposed bounds location, and
 * GetAlign keeps the nearest static center under the threshold for each parallel group. The
 * closest candidate overall gives the snap offset, which is the static center minus the moving
 * center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示一个三维元素平面对齐执行器，对齐相同方向和角度的平面
    /// </summary>
    public class Element3DPlaneAligner : AlignerBase
    {
        /// <summary>
        /// This is the center-to-center distance limit. The comparison is strict, so a distance of
        /// exactly 10 does not snap.
        /// </summary>
        private double Threshold => 10;

        /// <summary>
        /// Static planes grouped by normal. Each key is the normal of the first plane stored under
        /// it, and the table is cleared and refilled on every PrepairCore call.
        /// </summary>
        private readonly Dictionary<PlaneDirection, List<Plane>> _staticElementsInfo;
        /// <summary>
        /// Moving planes grouped the same way. Their offsets are relative to the moving group's
        /// bounds so they can be placed at any proposed location.
        /// </summary>
        private readonly Dictionary<PlaneDirection, List<Plane>> _operatingElementsInfo;
        
        /// <summary>
        /// 初始化<see cref="Element3DPlaneAligner"/>引用对象。
        /// </summary>
        public Element3DPlaneAligner()
        {
            _staticElementsInfo = new Dictionary<PlaneDirection, List<Plane>>();
            _operatingElementsInfo = new Dictionary<PlaneDirection, List<Plane>>();
        }
        
        /// <summary>
        /// 收集元素主对齐方向集。
        /// </summary>
        protected override void PrepairCore(
            Slide slide,
            ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            CollectPlaneInfo(staticElements, _staticElementsInfo);
            CollectPlaneInfo(operatingElements, _operatingElementsInfo);

            base.PrepairCore(slide, staticElements, operatingElements);
        }

        /// <summary>
        /// 执行对齐动作。
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            // Holds one candidate per moving plane that found a parallel static plane under the
            // threshold.
            var aligned = new List<(double distance, PlaneAlignDatum datum)>();
            //取移动元素平面信息
            //对每个移动面去静态面比较
            foreach (var mKey in _operatingElementsInfo.Keys)
            {
                foreach (var mPlane in _operatingElementsInfo[mKey])
                {
                    var align = GetAlign(bounds.Location, mKey, mPlane);
                    if (align != null){
	                    aligned.Add(align.Value);
                    }
                }
            }

            if (aligned.Any())
            {
                // OrderBy is a stable sort, so when distances are equal the earliest collected
                // candidate gives the offset.
                var first = aligned.OrderBy(x => x.distance).First().datum;
                var offset = first.CalculateAlignOffset();
                // All candidates, not only the nearest, are reported as alignment data.
                var sData = aligned.Select(x => x.datum.StaticPlane);
                var mData = aligned.Select(x => x.datum.MovingPlane);
                return new AlignResult(
                    new SingleAlignResult(offset.X, sData),
                    new SingleAlignResult(offset.Y, mData));
            }

            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }

        private (double distance, PlaneAlignDatum alignment)? GetAlign(Point location, PlaneDirection mkey, Plane mPlane)
        {
	        // Holds the best match of each static normal group, keyed by distance. A later group
	        // with exactly the same distance is dropped.
	        var alignments = new Dictionary<double, PlaneAlignDatum>();
	        //搜索所有与移动元素平行的静态平面
	        foreach (var sKey in _staticElementsInfo.Keys
		                 .Where(x => PlaneDirection.IsIsParallel(x, mkey)))
	        {
		        var alignment = new Dictionary<double, PlaneAlignDatum>();
		        // The filter runs lazily while the dictionary fills, so a static plane whose
		        // distance equals one already stored is skipped. Ties therefore keep the first
		        // plane.
		        foreach (var staticPlane in _staticElementsInfo[sKey].Where(staticPlane => !alignment.ContainsKey((location + mPlane.CenterOffset - staticPlane.Center).Length)))
		        {
			        // Example: location (200,80) and CenterOffset (30,15) put the moving center at
			        // (230,95).
			        var centerOffset = location + mPlane.CenterOffset;
			        var distance = (centerOffset - staticPlane.Center).Length;
			        // Vertices are re-placed the same way, so the moving data describes the plane
			        // at the proposed location.
			        var vertices = new List<Point>();
			        foreach (var verticesOffset in mPlane.VerticesOffset)
			        {
				        vertices.Add(location + verticesOffset);
			        }

			        var sData = new PlaneAlignmentData(staticPlane.Center,  staticPlane.Vertices);
			        var mData = new PlaneAlignmentData(centerOffset, vertices);
			        alignment.Add(distance, new(sData, mData));
		        }

		        // This is never empty: each group list starts with one plane, and the first plane
		        // always passes the filter on the empty dictionary.
		        var nearest = alignment.Keys.OrderBy(x => x).ToArray().First();
		        if (nearest < Threshold)
		        {
			        if (!alignments.ContainsKey(nearest)){
				        alignments.Add(nearest, alignment[nearest]);
			        }
		        }
	        }

	        if (alignments.Any())
	        {
		        // Entries are ordered by distance, so this entry is the nearest group; every
		        // entry is already under the threshold.
		        var first = alignments.OrderBy(x => x.Key).First();
		        if (first.Key < Threshold)
		        {
			        return new(first.Key, first.Value);
		        }
	        }

	        // Null means no parallel static plane was close enough, and Align then skips this
	        // moving plane.
	        return null;
        }

        /// <summary>
        /// Rebuilds the table from scratch. Every plane of each non-expanding Geometry3DElement
        /// contributes its world-space normal, projected normal, center and vertices. Other element
        /// types add no planes but still count toward the outer bounds.
        /// </summary>
        private void CollectPlaneInfo(ICollection<Element> elements,
            Dictionary<PlaneDirection, List<Plane>> dictionary)
        {
            dictionary.Clear();

            // All offsets are measured from this bounds corner.
            var bounds = elements.GetOutlineExternalBounds(false);

            foreach (var element in elements.OfType<Geometry3DElement>()
                         .Where(x => !x.Geometry.IsExpanding))
            {
                foreach (var plane in element.Geometry.Planes)
                {
                    var viewport3D = element.Viewport3D;
                    var offset = viewport3D.GetVisualOffset();
                    //三维空间的矩阵转换
                    var transform = Visual3DHelper.GetWorldTransform(element.Viewport3D.Content);
                    var direction3D = plane.Normal3D;
                    // An identity transform leaves the stored 3D normal unchanged.
                    if (transform != System.Windows.Media.Media3D.Matrix3D.Identity)
                    {
                        direction3D = transform.Transform(direction3D);
                    }

                    //三维空间平面二维空间投影
                    var normalPoint = viewport3D.TranslatePoint(new Point() + plane.Normal + offset, element);
                    normalPoint.Offset(element.Location.X, element.Location.Y);
                    var normal = normalPoint - new Point();

                    var center = viewport3D.TranslatePoint(plane.Center + offset, element);
                    center.Offset( element.Location.X, element.Location.Y);

                    // ToList runs the projection once here, so the stored vertices are not
                    // recomputed each time they are enumerated.
                    var vertices = plane.Vertices.Select(x =>
                    {
                        var vertex = viewport3D.TranslatePoint(x + offset, element);
                        vertex.Offset(element.Location.X, element.Location.Y );
                        return vertex;
                    }).ToList();

                    // 计算与p点的坐标的偏移量
                    var verticesOffset = new List<Vector>();
                    foreach (var vertice in vertices)
                    {
                        // Example: a vertex at (130,60) with bounds at (100,50) is stored as the
                        // offset (30,10).
                        verticesOffset.Add(vertice - bounds.Location);
                    }

                    var normalDirection = new PlaneDirection(direction3D, normal);
                    //创建新的Plane
                    var planeInfo = new Plane(center, center - bounds.Location, vertices, verticesOffset);

                    // 按平行的法向归类保存Plane。
                    var isAdd = false;
                    // This is a linear scan by IsIsParallel tolerance. The first parallel key
                    // wins, so the grouping depends on enumeration order.
                    foreach (var key in dictionary.Keys)
                    {
                        if ( PlaneDirection.IsIsParallel(key,normalDirection))
                        {
                            dictionary[key].Add(planeInfo);
                            isAdd = true;
                            break;
                        }
                    }
                    //没有则创建
                    if (isAdd == false)
                    {
                        dictionary.Add(normalDirection,new List<Plane>{planeInfo});
                    }
                }
            }
        }
    }

    /// <summary>
    /// 表示平面信息，记录中心点及顶点坐标信息。
    /// </summary>
    internal struct Plane
    {
        /// <summary>
        /// Center and Vertices are absolute projected points. CenterOffset and VerticesOffset are
        /// the same points relative to the collecting group's bounds.
        /// </summary>
        public readonly Point Center;
        public readonly IEnumerable<Point> Vertices;
        public readonly Vector CenterOffset;
        public readonly IEnumerable<Vector> VerticesOffset;

        public Plane(Point center, Vector centerOffset, IEnumerable<Point> vertices, IEnumerable<Vector> verticesOffset)
        {
            this.Center = center;
            this.CenterOffset = centerOffset;
            this.Vertices = vertices;
            this.VerticesOffset = verticesOffset;
        }
    }

    /// <summary>
    /// 表示平面的法向方向数据记录体，记录法向信息。
    /// </summary>
    internal class PlaneDirection
    {
	    /// <summary>
	    /// 法向量朝向信息
	    /// </summary>
	    public System.Windows.Media.Media3D.Vector3D Normal3D { get; }
	    /// <summary>
	    /// 平面法向量信息
	    /// </summary>
	    public Vector Normal { get; }
        /// <summary>
        /// 初始化<see cref="PlaneDirection"/>引用对象。
        /// </summary>
        public PlaneDirection(System.Windows.Media.Media3D.Vector3D normal3D, Vector normal)
        {
            this.Normal3D = normal3D;
            this.Normal = normal;
        }

        /// <summary>
        /// 判断两个平面法向是否平行。
        /// </summary>
        public static bool IsIsParallel(PlaneDirection x, PlaneDirection y)
        {
            // 两个三维法向量的夹角。
            var angle3D = System.Windows.Media.Media3D.Vector3D.AngleBetween(x.Normal3D,y.Normal3D);
            // 两个平面法向量的夹角。
            var angle = Vector.AngleBetween(x.Normal,y.Normal);
            // AngleBetween returns degrees. An angle within 1e-05 of 0 or 180 counts, so opposite
            // normals also match.
            var equals3D = Nearly.Equals(angle3D, 0, 1e-05) || Nearly.Equals(angle3D, 180, 1e-05);
            var equals = Nearly.Equals(angle, 0, 1e-05) || Nearly.Equals(angle, 180, 1e-05);
            // It is enough for either the 3D normals or the 2D normals to be parallel.
            return equals3D || equals;
        }
    }

    /// <summary>
    /// 表示平面信息数据。
    /// </summary>
    internal class PlaneAlignDatum : Tuple<PlaneAlignmentData, PlaneAlignmentData>
    {
        /// <summary>
        /// 获取静态平面信息。
        /// </summary>
        public PlaneAlignmentData StaticPlane => Item1;

        /// <summary>
        /// 获取移动元素平面信息。
        /// </summary>
        public PlaneAlignmentData MovingPlane => Item2;

        /// <summary>
        /// 初始化引用对象。
        /// </summary>
        public PlaneAlignDatum(PlaneAlignmentData staticPlane, PlaneAlignmentData movingPlane) : base(staticPlane, movingPlane)
        {
        }

        /// <summary>
        /// 计算当前平面吸附偏移量。
        /// </summary>
        public Vector CalculateAlignOffset() => StaticPlane.Center - MovingPlane.Center;
    }
}
