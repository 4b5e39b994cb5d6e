/*
 * Builds a cylinder on the shared geometry builder. It makes a top and a bottom rim of Smoothness
 * + 1 points each, on circles at y = ±height/2, shifted by Center. These are packed into Positions
 * with the top center first, then the top rim, then the bottom rim in reverse, and the bottom
 * center last. The constructor fills Positions and the three face index groups once; later calls
 * only project them. Rim edges, silhouette lines, the bounds outline and the plane projections all
 * derive from that fixed layout, and the silhouette is located through GetTurningIndexes, which
 * reads the visibility that UpdatePositionVisibles smooths per rim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D {
    /// <summary>
    /// 圆柱体的构造器。
    /// 规定，圆柱体的形心在坐标原点上。
    /// </summary>
    public class CylinderBuilder : GeometryBuilder {
        /// <summary>
        /// 圆柱体的上表面点集合。
        /// </summary>
        public IList<Point3D> TopPoints { get; private set; }
        /// <summary>
        /// 圆柱体的下表面点集合。
        /// </summary>
        public IList<Point3D> BottomPoints { get; private set; }
        /// <summary>
        /// 圆柱体的上表面心。
        /// </summary>
        public Point3D TopCenter { get; private set; }
        /// <summary>
        /// 圆柱体的下表面心。
        /// </summary>
        public Point3D BottomCenter { get; private set; }
        /// <summary>
        /// 圆柱体的上表面点坐标索引。
        /// </summary>
        private IList<int> TopPointIndexes {
            // Filled by CalculatePositions; with Smoothness 72 the top rim occupies Positions
            // 1..73 in rim order.
            get;

            set;
        }
        /// <summary>
        /// 圆柱体的下表面点坐标索引。
        /// </summary>
        private IList<int> BottomPointIndexes {
            // With Smoothness 72 the bottom rim occupies Positions 74..146; the list is ascending
            // even though those points run in reverse rim order.
            get;

            set;
        }

        /// <summary>
        /// 构造<see cref="CylinderBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有圆柱体的视觉元素。</param>
        public CylinderBuilder(Visual3D owner)
            : this(owner, DefaultRadius, DefaultHeight) {
        }

        /// <summary>
        /// 构造<see cref="CylinderBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有圆柱体的视觉元素。</param>
        /// <param name="smoothness">圆柱体的平滑度。</param>
        public CylinderBuilder(Visual3D owner, int smoothness)
            : this(owner, DefaultRadius, DefaultHeight, smoothness) {
        }

        /// <summary>
        /// 构造<see cref="CylinderBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有圆柱体的视觉元素。</param>
        /// <param name="radius">圆柱体的半径。</param>
        /// <param name="height">圆柱体的高度。</param>
        public CylinderBuilder(Visual3D owner, double radius, double height)
            : this(owner, radius, height, DefaultSmoothness) {
        }

        /// <summary>
        /// 构造<see cref="CylinderBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有圆柱体的视觉元素。</param>
        /// <param name="radius">圆柱体的半径。</param>
        /// <param name="height">圆柱体的高度。</param>
        /// <param name="smoothness">圆柱体的平滑度。</param>
        public CylinderBuilder(Visual3D owner, double radius, double height, int smoothness) : base(owner, smoothness) {
            // Positions must exist before CalculateIndices, which derives every face from
            // Positions.Count. Both run only here, so radius, height and smoothness stay fixed for
            // the builder's lifetime.
            CalculatePositions(radius, height);
            CalculateIndices();
        }

        /// <summary>
        /// 更新范围边界的几何元素。
        /// </summary>
        /// <remarks>
        /// 更新后的几何元素将替换<see cref="GeometryBuilder.BoundsGeometry"/>的值。
        /// </remarks>
        public override Geometry UpdateBoundsGeometry() {
            // The outline is drawn in the Viewport3D's own 2D coordinates; when the transform is
            // null the result is an empty PathGeometry.
            PathGeometry boundsGeometry = new PathGeometry();

            GeneralTransform3DTo2D transform = Owner.TransformToAncestor(Viewport);
            if (transform != null) {
                PolyLineSegment path1 = new PolyLineSegment {
                    Points = new PointCollection(TopPoints.Select(x => {
                        return transform.Transform(x);
                    }))
                };

                PolyLineSegment path2 = new PolyLineSegment {
                    Points = new PointCollection(BottomPoints.Select(x => {
                        return transform.Transform(x);
                    }))
                };

                // Each rim becomes its own open figure, since a PathFigure is not closed by
                // default, starting at its first projected point; at least one rim point is needed
                // for Points[0].
                boundsGeometry.AddGeometry(new PathGeometry {
                    Figures = new PathFigureCollection {
                        new PathFigure {
                            StartPoint = path1.Points[0],
                            Segments = new PathSegmentCollection {
                                path1
                            }
                        },
                        new PathFigure {
                            StartPoint = path2.Points[0],
                            Segments = new PathSegmentCollection {
                                path2
                            }
                        }
                    }
                });

                // 绘制视觉方向上的轮廓线。
                var indexes = GetTurningIndexes();
                // The silhouette is drawn only when both turning indexes exist. It uses the
                // visibility from the previous update, because the base Update calls this method
                // before refreshing visibility.
                int? turingIndex1 = indexes.Item1;
                int? turingIndex2 = indexes.Item2;
                if (turingIndex1.HasValue && turingIndex2.HasValue) {
                    Point screenPoint1 = transform.Transform(Positions[turingIndex1.Value]);
                    Point screenPoint2 = transform.Transform(Positions[GetCorrespondingIndex(turingIndex1.Value)]);
                    Point screenPoint3 = transform.Transform(Positions[turingIndex2.Value]);
                    Point screenPoint4 = transform.Transform(Positions[GetCorrespondingIndex(turingIndex2.Value)]);

                    // 绘制几何元素。
                    boundsGeometry.AddGeometry(new PathGeometry {
                        Figures = new PathFigureCollection {
                            new PathFigure {
                                // The four points trace turning1, its partner on the other rim,
                                // turning2's partner, then turning2, so the two vertical
                                // silhouette sides are joined across the second rim. The figure
                                // stays open, leaving no stroke between turning2 and turning1.
                                StartPoint = screenPoint1,
                                Segments = new PathSegmentCollection {
                                    new PolyLineSegment(new[] {
                                        screenPoint2,
                                        screenPoint4,
                                        screenPoint3
                                    }, true)
                                }
                            }
                        }
                    });
                }
            }

            return boundsGeometry;
        }

        /// <summary>
        /// 计算3D视觉元素的所有边组成的几何体模型。
        /// </summary>
        /// <param name="thickness">线条粗细。</param>
        public override Model3DGroup ToEdges(double thickness) {
            Model3DGroup model3DGroup = new Model3DGroup();

            // 通过位置顺序的索引连成上下表面的边。
            Model3DGroup linesGroup1 = new Model3DGroup();
            // Count − 1 segments join each point to the next, giving Smoothness segments per rim
            // (72 by default); the loop does not wrap back from the last point to the first.
            for (int i = 0; i < TopPointIndexes.Count - 1; i++) {
                linesGroup1.Children.Add(CreateLine(TopPointIndexes[i], TopPointIndexes[i + 1], thickness, TopRimGroup));
            }
            model3DGroup.Children.Add(linesGroup1);
            Model3DGroup linesGroup2 = new Model3DGroup();
            for (int i = 0; i < BottomPointIndexes.Count - 1; i++) {
                linesGroup2.Children.Add(CreateLine(BottomPointIndexes[i], BottomPointIndexes[i + 1], thickness, BottomRimGroup));
            }
            model3DGroup.Children.Add(linesGroup2);

            return model3DGroup;
        }

        /// <summary>
        /// 计算3D视觉元素的所有轮廓线组成的几何体模型。
        /// </summary>
        /// <param name="thickness">线条粗细。</param>
        /// <param name="frequency">轮廓线的频率，例如，2代表每隔一个绘制。</param>
        public override Model3DGroup ToOutlines(double thickness, int frequency) {
            Model3DGroup model3DGroup = new Model3DGroup();

            // 视觉方向上的两条轮廓线。
            var indexes = GetTurningIndexes();
            int? turingIndex1 = indexes.Item1;
            int? turingIndex2 = indexes.Item2;
            // This adds two straight lines, one per turning point, each running to the matching
            // point on the other rim through CreateVisibleLine, so no hidden-line test applies;
            // nothing is added when a turning index is missing.
            if (turingIndex1.HasValue && turingIndex2.HasValue) {
                Point3D point3D1 = Positions[turingIndex1.Value];
                Point3D point3D2 = Positions[GetCorrespondingIndex(turingIndex1.Value)];
                model3DGroup.Children.Add(new Model3DGroup {
                    Children = new Model3DCollection {
                        CreateVisibleLine(point3D1, point3D2, thickness, SilhouetteGroup)
                    }
                });

                point3D1 = Positions[turingIndex2.Value];
                point3D2 = Positions[GetCorrespondingIndex(turingIndex2.Value)];
                model3DGroup.Children.Add(new Model3DGroup {
                    Children = new Model3DCollection {
                        CreateVisibleLine(point3D1, point3D2, thickness, SilhouetteGroup)
                    }
                });
            }

            return model3DGroup;
        }

        /// <summary>
        /// 计算3D视觉元素在屏幕上投影的直线的集合。
        /// </summary>
        public override IList<Line3DProjection> ToLines() {
            List<Line3DProjection> lines = new List<Line3DProjection>();
            // These are the same rim segments as ToEdges, projected to screen and followed by the
            // two silhouette projections when both turning indexes exist, so the list holds 2 ×
            // Smoothness or 2 × Smoothness + 2 entries (144 or 146 by default).
            for (int i = 0; i < TopPointIndexes.Count - 1; i++) {
                lines.Add(CreateLine3DProjection(TopPointIndexes[i], TopPointIndexes[i + 1], TopRimGroup));
            }
            for (int i = 0; i < BottomPointIndexes.Count - 1; i++) {
                lines.Add(CreateLine3DProjection(BottomPointIndexes[i], BottomPointIndexes[i + 1], BottomRimGroup));
            }

            // 视觉方向上的两条直线。
            var indexes = GetTurningIndexes();
            int? turingIndex1 = indexes.Item1;
            int? turingIndex2 = indexes.Item2;
            if (turingIndex1.HasValue && turingIndex2.HasValue) {
                lines.Add(CreateLine3DProjection(turingIndex1.Value, GetCorrespondingIndex(turingIndex1.Value), SilhouetteGroup, true));
                lines.Add(CreateLine3DProjection(turingIndex2.Value, GetCorrespondingIndex(turingIndex2.Value), SilhouetteGroup, true));
            }

            return lines;
        }

        /// <summary>
        /// The top and the bottom faces; the curved side is no plane.
        /// </summary>
        public override IList<Plane3DProjection> ToPlanes() {
            // The bottom rim is reversed so its points run the opposite way to the top's, which
            // flips the cross-product normal that CreateCirclePlane derives from the winding.
            return new List<Plane3DProjection> {
                CreateCirclePlane(TopPoints, TopCenter),
                CreateCirclePlane(BottomPoints.Reverse().ToList(), BottomCenter)
            };
        }

        /// <summary>
        /// A round face through its rim, whose normal follows the winding of the rim.
        /// </summary>
        internal Plane3DProjection CreateCirclePlane(IList<Point3D> rim, Point3D center) {
            // The normal is (rim[1] − rim[0]) × (rim[2] − rim[0]), unnormalized, so the rim needs
            // at least three points and its sign follows their order. The direction is that normal
            // taken to the screen as the offset from the projected Center to the projected Center
            // + normal.
            var normal = Vector3D.CrossProduct(rim[1] - rim[0], rim[2] - rim[0]);
            var direction = TransformToScreen(Center + normal) - TransformToScreen(Center);
            return new Plane3DProjection(normal, direction, center, TransformToScreen(center), rim.Select(TransformToScreen));
        }

        /// <summary>
        /// Group ids are passed along with the lines and projections built in this class: top rim
        /// edges, bottom rim edges and silhouette lines.
        /// </summary>
        private const int TopRimGroup = 1;
        private const int BottomRimGroup = 2;
        private const int SilhouetteGroup = 3;

        /// <summary>
        /// 侧面按圆周上相邻两点切成的矩形（底边在前，逆时针），展开时每块单独翻到底面所在的平面。
        /// </summary>
        public override Model3DGroup ToSideSlices() {
            Model3DGroup group = new Model3DGroup();
            for (int i = 0; i < TopPoints.Count - 1; i++) {
                // This reads TopPoints and BottomPoints directly, where the same i is the same
                // angle on both rims, unlike Positions, where the bottom rim is reversed; it
                // yields Smoothness slices.
                group.Children.Add(SurfaceModel3DBuilder.CreateSurface(new[] { BottomPoints[i], BottomPoints[i + 1], TopPoints[i + 1], TopPoints[i] }));
            }

            return group;
        }

        protected override void UpdatePositionVisibles() {
            // Raw vertex tests come first; each rim is then smoothed separately so the silhouette
            // search reads corrected values, while the two centers keep their raw results.
            base.UpdatePositionVisibles();
            CorrectVisibiliesOnCircle(TopPointIndexes);
            CorrectVisibiliesOnCircle(BottomPointIndexes);
        }

        /// <summary>
        /// 获取在视觉方向上的轮廓线索引。
        /// </summary>
        /// <returns>
        /// 方向上的两条顶点索引。
        /// </returns>
        private Tuple<int?, int?> GetTurningIndexes() {
            int? turingIndex1 = null;
            int? turingIndex2 = null;

            // The bottom rim is tried first, and the top rim is searched only when the bottom
            // yields no complete pair.
            CalculateCircleTurnings(BottomPointIndexes, BottomCenter, ref turingIndex1, ref turingIndex2);
            if (!turingIndex1.HasValue || !turingIndex2.HasValue) {
                CalculateCircleTurnings(TopPointIndexes, TopCenter, ref turingIndex1, ref turingIndex2);
            }

            return new Tuple<int?, int?>(turingIndex1, turingIndex2);
        }

        /// <summary>
        /// 获取<paramref name="index"/>在相对位置的对应索引。
        /// </summary>
        private int GetCorrespondingIndex(int index) {
            // Maps a rim index to the point at the same angle on the other rim, using the
            // Positions layout. With Smoothness 72 (top 1..73, bottom 74..146): top 1 gives 74 +
            // (73 − 1) = 146, top 73 gives 74, and bottom 146 gives 73 − (146 − 74) = 1.
            if (index < BottomPointIndexes.First()) {
                return BottomPointIndexes.First() + (TopPointIndexes.Last() - index);
            } else {
                return TopPointIndexes.Last() - (index - BottomPointIndexes.First());
            }
        }

        /// <summary>
        /// 计算顶点的位置。
        /// </summary>
        private void CalculatePositions(double radius, double height) {
            // The rims sit at y = halfHeight and y = −halfHeight before any Center offset.
            double halfHeight = height * MathHelper.Half;

            double y1 = halfHeight;
            double y2 = -halfHeight;
            TopCenter = new Point3D(0, y1, 0);
            BottomCenter = new Point3D(0, y2, 0);
            TopPoints = new List<Point3D>();
            BottomPoints = new List<Point3D>();
            // The bound is inclusive: steps 0 through Smoothness give Smoothness + 1 points per
            // rim, so consecutive pairs form Smoothness segments.
            for (int i = 0; i <= Smoothness; i++) {
                TopPoints.Add(GetPointAtCircle(radius, i, y1));
                BottomPoints.Add(GetPointAtCircle(radius, i, y2));
            }

            // 增加圆柱体的偏移位置。
            if (Center != new Point3D()) {
                // Every rim point and both centers are shifted by the same vector before they are
                // copied into Positions, so the index layout does not change.
                Vector3D offset = new Vector3D(Center.X, Center.Y, Center.Z);
                TopCenter += offset;
                BottomCenter += offset;
                for (int i = 0; i < TopPoints.Count; i++) {
                    TopPoints[i] += offset;
                }
                for (int i = 0; i < BottomPoints.Count; i++) {
                    BottomPoints[i] += offset;
                }
            }

            TopPointIndexes = new List<int>();
            BottomPointIndexes = new List<int>();
            // For Smoothness S the layout is: index 0 the top center, 1..S+1 the top rim,
            // S+2..2S+2 the bottom rim in reverse, and 2S+3 the bottom center, with Count = 2S+4
            // (148 for S = 72). Top index t and bottom index 2S+3−t then hold the same angle,
            // which GetCorrespondingIndex and the side triangles rely on.
            Positions = new List<Point3D> {
                TopCenter
            };
            foreach (var item in TopPoints) {
                Positions.Add(item);
                TopPointIndexes.Add(Positions.Count - 1);
            }
            foreach (var item in BottomPoints.Reverse()) {
                Positions.Add(item);
                BottomPointIndexes.Add(Positions.Count - 1);
            }
            Positions.Add(BottomCenter);
        }

        /// <summary>
        /// 计算索引。
        /// </summary>
        private void CalculateIndices() {
            // Three groups are built in this order: top cap, bottom cap, side. With Count 148,
            // length2 is 74.
            Indices = new List<List<int>>();

            // 上下表面。
            int length = Positions.Count;
            int length2 = Positions.Count / 2;
            List<int> indices1 = new List<int>();
            // The top cap is a fan from the top center 0 over rim pairs (i, i+1) for i = 1..72,
            // from (0,1,2) to (0,72,73).
            for (int i = 1; i < Positions.Count / 2 - 1; i++) {
                indices1.Add(0);
                indices1.Add(i);
                indices1.Add(i + 1);
            }
            Indices.Add(indices1);

            List<int> indices2 = new List<int>();
            // The bottom cap is a fan from the bottom center, index length − 1, over consecutive
            // bottom rim indexes starting at length2, e.g. (147,74,75) for Count 148.
            for (int i = length2; i < length - 1; i++) {
                indices2.Add(length - 1);
                indices2.Add(i);
                indices2.Add(i + 1);
            }
            Indices.Add(indices2);

            // 主体。
            List<int> indices3 = new List<int>();
            // Each top point i and the bottom point length − i − 1 share an angle, and they start
            // two triangles per sector. For i = 1 with Count 148 these are (1,146,145) and
            // (1,145,2), covering the quad between top 1–2 and bottom 146–145.
            for (int i = 1; i < length2 - 1; i++) {
                indices3.Add(i);
                indices3.Add(length - i - 1);
                indices3.Add(length - i - 2);

                indices3.Add(i);
                indices3.Add(length - i - 2);
                indices3.Add(i + 1);
            }
            Indices.Add(indices3);
        }
    }
}
