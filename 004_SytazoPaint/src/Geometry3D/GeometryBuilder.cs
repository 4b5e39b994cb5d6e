/*
 * Projects a 3D shape's vertex list onto its Viewport3D and derives screen data and models from
 * it. Subclasses fill Positions and Indices (one index list per face group) and implement the
 * bounds geometry, edges and line projections. The base class turns those into surface models,
 * screen points, line models and per-vertex visibility. Update is the refresh entry point: it
 * caches the visual-to-screen matrix and its inverse, then recomputes Bounds (raising
 * BoundsChanged on a change), BoundsGeometry and, when enabled, the Visibiles list. CreateLine,
 * the fallback in TransformToScreen and every visibility check read those cached matrices and that
 * list, so their results follow the last successful Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D {
    /// <summary>
    /// 几何元素的构造器。
    /// </summary>
    public abstract class GeometryBuilder {
        /// <summary>
        /// 默认的平滑度。
        /// </summary>
        protected static readonly int DefaultSmoothness = 72;

        /// <summary>
        /// 默认的几何形心。
        /// </summary>
        protected static readonly Point3D DefaultCenter = new Point3D();

        /// <summary>
        /// 默认的几何尺寸。
        /// </summary>
        protected static readonly Size3D DefaultSize = new Size3D(2, 2, 2);

        /// <summary>
        /// 默认的几何半径。
        /// </summary>
        protected static readonly double DefaultRadius = 1;

        /// <summary>
        /// 默认的几何高度。
        /// </summary>
        protected static readonly double DefaultHeight = 2;

        /// <summary>
        /// 获取关键点的位置集合。
        /// </summary>
        public IList<Point3D> Positions { get; protected set; }

        /// <summary>
        /// 获取绘制面必要的索引集合。
        /// </summary>
        public IList<List<int>> Indices { get; protected set; }

        /// <summary>
        /// 获取基于当前选项的几何边界。
        /// </summary>
        public Rect Bounds { get; private set; }

        /// <summary>
        /// 获取边界的几何元素。
        /// </summary>
        public Geometry BoundsGeometry { get; private set; }

        /// <summary>
        /// 当前顶点对象可视化的屏幕位置改变时触发。
        /// </summary>
        public event ValueChangedEventHandler<Rect> BoundsChanged;

        /// <summary>
        /// 获取拥有几何元素的视觉元素。
        /// </summary>
        protected Visual3D Owner { get; }

        /// <summary>
        /// 获取当前视觉元素对应的Viewport3D对象。
        /// </summary>
        protected Viewport3D Viewport { get; private set; }

        /// <summary>
        /// 获取几何体的形心。
        /// </summary>
        protected Point3D Center { get; private set; }

        /// <summary>
        /// 获取几何体的平滑度。
        /// </summary>
        protected int Smoothness { get; }

        /// <summary>
        /// 获取或设置一个值，这个值表示当前顶点对象被其它顶点对象挡住后是否可见。
        /// </summary>
        public bool IsVisibilitySensitive { get; set; }

        /// <summary>
        /// 获取或设置点的位置的可见性。
        /// </summary>
        protected IList<bool> Visibiles { get; private set; }

        /// <summary>
        /// 获取3D物体转换到屏幕空间的矩阵。
        /// </summary>
        private Matrix3D _visualToScreen = MathHelper.ZeroMatrix;

        /// <summary>
        /// 获取屏幕空间转换到3D物体的矩阵。
        /// </summary>
        private Matrix3D _screenToVisual = MathHelper.ZeroMatrix;

        /// <summary>
        /// 构造<see cref="GeometryBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有几何元素的视觉元素。</param>
        protected GeometryBuilder(Visual3D owner) : this(owner, DefaultSmoothness) {
        }

        /// <summary>
        /// 构造<see cref="GeometryBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有几何元素的视觉元素。</param>
        /// <param name="smoothness">几何体的平滑度。</param>
        protected GeometryBuilder(Visual3D owner, int smoothness) : this(owner, DefaultCenter, smoothness) {
        }

        /// <summary>
        /// 构造<see cref="GeometryBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有几何元素的视觉元素。</param>
        /// <param name="center">几何体的形心。</param>
        protected GeometryBuilder(Visual3D owner, Point3D center) : this(owner, center, DefaultSmoothness) {
        }

        /// <summary>
        /// 构造<see cref="GeometryBuilder"/>的实例。
        /// </summary>
        /// <param name="owner">拥有几何元素的视觉元素。</param>
        /// <param name="center">几何体的形心。</param>
        /// <param name="smoothness">几何体的平滑度。</param>
        protected GeometryBuilder(Visual3D owner, Point3D center, int smoothness) {
            Owner = owner;
            Viewport = Visual3DHelper.GetViewport3D(Owner);
            Center = center;
            Smoothness = smoothness;
            // Visibility tracking starts on, with an empty list; until the first Update fills it,
            // IsPointVisible treats every index as visible because each one is out of range.
            IsVisibilitySensitive = true;
            Visibiles = new List<bool>();
        }

        /// <summary>
        /// 更新当前几何元素的属性值。
        /// </summary>
        /// <param name="isForced">强制进行更新。</param>
        /// <returns>
        /// 包含几何元素是否已进行更新。
        /// </returns>
        public bool Update(bool isForced = false) {
            // Without an owner nothing can be projected, so the update reports no change and
            // leaves the cached matrices untouched.
            if (Owner == null) {
                return false;
            }

            // 当Viewport3D创建时，已添加了所有视觉元素。
            // 此时，FindAncestor还不能找到Viewport3D对象。
            // 所以，更新组件属性的时候，要重新获取Viewport3D对象。
            if (Viewport == null) {
                Viewport = Visual3DHelper.GetViewport3D(Owner);
            }

            // 没有指定Viewport3D元素。
            if (Viewport == null) {
                return false;
            }

            // The condition below groups as (!isForced && unchanged) || not invertible. A singular
            // matrix therefore ends the update even when isForced is true, and an unchanged matrix
            // is skipped only when the call is not forced.
            Matrix3D visualToScreen = Visual3DHelper.GetVisualToScreenTransform(Owner);

            // 判断值是否发生改变。
            if (!isForced && MathHelper.IsEqual(visualToScreen, _visualToScreen) || !visualToScreen.HasInverse) {
                return false;
            }

            // 逆矩阵也不能被克隆，因为访问器每次返回一个新的对象。
            Matrix3D screenToVisual = visualToScreen;
            // Matrix3D is a struct, so the assignment above made a copy; Invert changes only this
            // copy, and visualToScreen keeps the forward transform.
            screenToVisual.Invert();
            // Both caches are stored before the refresh steps so that UpdatePositionVisibles,
            // which builds its transform from _visualToScreen, and any TransformToScreen fallback
            // see the new matrix rather than the previous one.
            _visualToScreen = visualToScreen;
            _screenToVisual = screenToVisual;

            // 更新顶点的边界。
            UpdatePositionBounds();

            // 更新边界的几何对象。
            BoundsGeometry = UpdateBoundsGeometry();

            // 更新遮挡关系。
            if (IsVisibilitySensitive) {
                // This runs after UpdateBoundsGeometry, so a subclass that consults IsPointVisible
                // while building BoundsGeometry sees the visibility from the previous Update, or
                // none on the first one. When IsVisibilitySensitive is false, the list keeps
                // whatever it held before.
                UpdatePositionVisibles();
            }

            // True is returned only on this path, after every refresh step has run.
            return true;
        }

        /// <summary>
        /// 更新范围边界的几何元素。
        /// </summary>
        /// <remarks>
        /// 更新后的几何元素将替换<see cref="BoundsGeometry"/>的值。
        /// </remarks>
        public abstract Geometry UpdateBoundsGeometry();

        /// <summary>
        /// 计算范围边界的矩形。
        /// </summary>
        /// <returns>
        /// 矩形的大小。
        /// </returns>
        public Rect CalculateBounds() {
            // Starts as Rect.Empty, and each Union grows it to include one projected vertex; with
            // no viewport, a null transform or no positions the result stays Empty. Example:
            // vertices projecting to (10,20) and (30,5) give a rect at (10,5) sized 20 by 15.
            Rect bounds = Rect.Empty;
            if (Viewport != null) {
                GeneralTransform3DTo2D transform = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));
                if (transform != null) {
                    foreach (var item in Positions) {
                        bounds.Union(transform.Transform(item));
                    }
                }
            }

            return bounds;
        }

        /// <summary>
        /// 深度复制<see cref="Visibiles"/>的值。
        /// </summary>
        public IList<bool> DeepCloneVisibiles() {
            // ToList copies into a new list, so the snapshot is unaffected when a later Update
            // clears and refills Visibiles.
            return Visibiles.ToList();
        }

        /// <summary>
        /// 设置点的可见性。
        /// </summary>
        public void ApplyVisibiles(IList<bool> visibiles) {
            // The given list itself is stored, not a copy: a later UpdatePositionVisibles clears
            // and refills that same list, and CorrectVisibiliesOnCircle writes into it.
            Visibiles = visibiles;
        }

        /// <summary>
        /// 计算3D视觉元素的所有面组成的几何体模型。
        /// </summary>
        public virtual Model3DGroup ToSurfaces() {
            // One GeometryModel3D per face group in Indices, each built from the whole Positions
            // list and that group's indices.
            Model3DGroup model3DGroup = new Model3DGroup();

            // 通过顶点索引从多个面形成视觉元素。
            foreach (var item in Indices) {
                model3DGroup.Children.Add(SurfaceModel3DBuilder.CreateSurface(Positions, item));
            }

            return model3DGroup;
        }

        /// <summary>
        /// 计算3D视觉元素的所有面组成的几何体模型。
        /// </summary>
        public virtual GeometryModel3D ToSurface() {
            // Unlike ToSurfaces, the index lists are concatenated in order into one list, so all
            // faces become a single mesh over the shared Positions; groups [0,1,2] and [0,2,3]
            // become [0,1,2,0,2,3].
            List<int> indices = new List<int>();

            // 通过顶点索引从多个面形成视觉元素。
            foreach (var item in Indices) {
                indices.AddRange(item);
            }

            return SurfaceModel3DBuilder.CreateSurface(Positions, indices);
        }

        /// <summary>
        /// 计算3D视觉元素的所有边组成的几何体模型。
        /// </summary>
        /// <param name="thickness">线条粗细。</param>
        public abstract Model3DGroup ToEdges(double thickness);

        /// <summary>
        /// 计算3D视觉元素的所有轮廓线组成的几何体模型。
        /// </summary>
        /// <param name="thickness">线条粗细。</param>
        /// <param name="frequency">轮廓线的频率，例如，2代表每隔一个绘制。</param>
        public virtual Model3DGroup ToOutlines(double thickness, int frequency) {
            // The base behaviour is an empty group, whatever thickness and frequency are given.
            return new Model3DGroup();
        }

        /// <summary>
        /// 计算3D视觉元素在屏幕上投影的直线的集合。
        /// </summary>
        public abstract IList<Line3DProjection> ToLines();

        /// <summary>
        /// 将3D空间的点转换到屏幕坐标。
        /// </summary>
        public Point TransformToScreen(Point3D point3D) {
            // Prefers the WPF transform into the Viewport3DVisual. Only when there is no viewport
            // or that transform is null does it fall back to the cached _visualToScreen matrix,
            // which still holds its initial value before the first successful Update.
            if (Viewport != null) {

                // 在视口中更准确地判断坐标位置。
                GeneralTransform3DTo2D transform = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));

                // 不支持从一个2D空间转换到3D物体。
                if (transform != null) {
                    return transform.Transform(point3D);
                }
            }

            // 在屏幕空间方式计算。
            MatrixTransform3D matrix = new MatrixTransform3D(_visualToScreen);
            // The fallback keeps X and Y of the transformed point and drops Z.
            Point3D viewportPoint = matrix.Transform(point3D);
            return new Point(viewportPoint.X, viewportPoint.Y);
        }

        /// <summary>
        /// 将屏幕坐标转换到3D空间对应的坐标。
        /// </summary>
        protected Point3D TransformToVisual(Point point) {

            // 没有视口时，直接使用屏幕坐标。
            if (Viewport == null) {
                // With no viewport the point maps unchanged onto the z = 0 plane, e.g. (5, 8)
                // becomes (5, 8, 0).
                return new Point3D(point.X, point.Y, 0);
            }

            // 优先从射线检测的位置信息获取。
            RayMeshGeometry3DHitTestResult hitResult = VisualTreeHelper.HitTest(Viewport, point) as RayMeshGeometry3DHitTestResult;
            // Only a hit on a mesh (a RayMeshGeometry3DHitTestResult) counts; any other hit
            // result, or no hit, falls through to the nearest-vertex search.
            if (hitResult != null) {
                return hitResult.PointHit;
            }

            // 使用屏幕上距离最近的顶点。
            List<double> lengthList = Positions.Select(x => {
                return (TransformToScreen(x) - point).Length;
            }).ToList();

            // Picks the vertex whose projection is closest to the point. IndexOf returns the first
            // of equal minima, so ties go to the lower index; distances [4, 1.5, 1.5] select index
            // 1. Min throws on an empty Positions list, so this path needs at least one vertex.
            int index = lengthList.IndexOf(lengthList.Min());
            return Positions[index];
        }

        /// <summary>
        /// 将元素应用于当前的Model3D对象上。
        /// </summary>
        /// <param name="model">线条对象。</param>
        /// <param name="visibleMaterial">对象可见时应用的材质。</param>
        /// <param name="invisibleMaterial">对象不可见时应用的材质。</param>
        public void ApplyMaterialToLine(GeometryModel3D model, Material visibleMaterial, Material invisibleMaterial) {
            // The flag stored on the model by LineModel3DBuilder decides the material; front and
            // back are set alike so the line looks the same from either side.
            if (LineModel3DBuilder.GetLine3DIsVisible(model)) {
                model.Material = visibleMaterial;
                model.BackMaterial = visibleMaterial;
            } else {
                model.Material = invisibleMaterial;
                model.BackMaterial = invisibleMaterial;
            }
        }

        /// <summary>
        /// 更新所有顶点之间对于屏幕的可见性。
        /// </summary>
        protected virtual void UpdatePositionVisibles() {
            // Rebuilds the list from scratch so it stays aligned with Positions index by index:
            // Visibiles[i] is the result of the vertex test for Positions[i].
            Visibiles.Clear();
            MatrixTransform3D transform = new MatrixTransform3D(_visualToScreen);

            // 获取视口3D的视觉对象。
            Viewport3DVisual viewport = Viewport3DHelper.GetViewport3DVisual(Viewport);
            foreach (var item in Positions) {
                Visibiles.Add(Viewport3DHelper.IsVertexVisible(viewport, item, transform));
            }
        }

        /// <summary>
        /// 创建两个顶点之间的线条模型。
        /// </summary>
        protected GeometryModel3D CreateLine(int startIndex, int endIndex, double thickness) {
            if (startIndex < 0 || endIndex < 0) {
                throw new ArgumentOutOfRangeException();
            }
            if (startIndex >= Positions.Count || endIndex >= Positions.Count) {
                throw new ArgumentOutOfRangeException();
            }

            var startPosition = Positions[startIndex];
            var endPosition = Positions[endIndex];
            GeometryModel3D model = LineModel3DBuilder.CreateLine3D(startPosition, endPosition, thickness, _visualToScreen, _screenToVisual);
            bool isVisible1 = IsPointVisible(startIndex);
            bool isVisible2 = IsPointVisible(endIndex);
            // An edge counts as visible only when both endpoints are, so one hidden end gives the
            // whole line the invisible material. Indexes are already known to be inside Positions
            // here, but they may still lie past the end of Visibiles, and those count as visible.
            bool isVisible = isVisible1 && isVisible2;
            LineModel3DBuilder.SetLine3DIsVisible(model, isVisible);
            ApplyMaterialToLine(model, LineModel3DBuilder.DefaultVisibleMaterial, LineModel3DBuilder.DefaultInvisibleMaterial);

            return model;
        }

        /// <summary>
        /// 创建两个点之间始终可见的线条模型。
        /// </summary>
        protected GeometryModel3D CreateVisibleLine(Point3D start, Point3D end, double thickness) {
            // Skips the vertex tests entirely: the line is flagged visible and gets the visible
            // material whatever lies in front of it.
            GeometryModel3D model = LineModel3DBuilder.CreateLine3D(start, end, thickness, _visualToScreen, _screenToVisual);
            LineModel3DBuilder.SetLine3DIsVisible(model, true);
            ApplyMaterialToLine(model, LineModel3DBuilder.DefaultVisibleMaterial, LineModel3DBuilder.DefaultInvisibleMaterial);
            return model;
        }

        /// <summary>
        /// 计算屏幕空间的直线投影。
        /// </summary>
        protected Line3DProjection CreateLine3DProjection(int startIndex, int endIndex) {
            bool isVisible1 = IsPointVisible(startIndex);
            bool isVisible2 = IsPointVisible(endIndex);
            // The same both-ends rule as CreateLine applies. Visibility is decided before the
            // overload's range check, which is harmless because IsPointVisible accepts any index.
            bool isVisible = isVisible1 && isVisible2;
            return CreateLine3DProjection(startIndex, endIndex, isVisible);
        }

        /// <summary>
        /// 计算屏幕空间的直线投影。
        /// </summary>
        protected Line3DProjection CreateLine3DProjection(int startIndex, int endIndex, bool isVisible) {
            if (startIndex < 0 || endIndex < 0) {
                throw new ArgumentOutOfRangeException();
            }
            if (startIndex >= Positions.Count || endIndex >= Positions.Count) {
                throw new ArgumentOutOfRangeException();
            }

            // Endpoints go through TransformToScreen, so they use the viewport transform when one
            // is available and the cached matrix otherwise.
            Point screenPoint1 = TransformToScreen(Positions[startIndex]);
            Point screenPoint2 = TransformToScreen(Positions[endIndex]);
            return new Line3DProjection(screenPoint1, screenPoint2, isVisible);
        }

        /// <summary>
        /// 获取圆上的点。
        /// </summary>
        protected Point3D GetPointAtCircle(double radius, int delta, double y) {
            // delta is a step count along the circle: each step is DegreeOfDoublePi / Smoothness,
            // so with Smoothness 72 step 18 is a quarter of that angle from step 0.
            return MathHelper.GetPointAtCircle(radius, (double)delta * MathHelper.DegreeOfDoublePi / Smoothness, y);
        }

        /// <summary>
        /// 在指定的圆上按照顺序坐标寻找最显著方向的两个坐标索引。
        /// </summary>
        /// <param name="pointIndexs">圆上点的索引集合。</param>
        /// <param name="center">圆的中心。</param>
        /// <param name="index1">圆上视角方向上的第一个点。</param>
        /// <param name="index2">圆上视角方向上的第二个点。</param>
        protected void CalculateCircleTurnings(IList<int> pointIndexs, Point3D center, ref int? index1, ref int? index2) {
            // Finds two rim points where the silhouette meets the circle. First it measures each
            // rim point's squared screen distance from the projected center; a repeated index is
            // measured once. An index outside Positions throws IndexOutOfRangeException.
            Point screenPoint1 = TransformToScreen(center);
            Dictionary<int, double> dict = new Dictionary<int, double>();
            foreach (var index in pointIndexs) {
                if (index < 0 || index >= Positions.Count) {
                    throw new IndexOutOfRangeException();
                }

                Point3D point3d = Positions[index];
                if (!dict.ContainsKey(index)) {
                    dict.Add(index, (screenPoint1 - TransformToScreen(point3d)).LengthSquared);
                }
            }

            // Sorted largest first, so items.First() is the farthest rim point on screen and
            // items.Last() the nearest. At least one index is required, because First and Last
            // throw on an empty sequence.
            var items = dict.OrderByDescending(x => x.Value).ToArray();
            double divisor = items.Last().Value;
            double dividend = items.First().Value;

            // 从多个可选点中查找最合适的坐标。
            int pointIndexCount = pointIndexs.Count;
            // A ratio under 0.01 means the nearest rim point projects within a tenth of the
            // farthest one's distance from the center, i.e. the circle is seen nearly edge-on. In
            // that case the farthest point and the one half the list further on are used. Example:
            // indexes 74..146 (73 of them) with the farthest at 120 give 120 + 36 = 156, which
            // exceeds 146, so index2 = 74 + 156 % 146 = 84.
            if (divisor / dividend < 0.01f && pointIndexCount >= 2) {
                index1 = items[0].Key;
                index2 = index1 + pointIndexCount / 2;
                if (index2 > pointIndexs.Last()) {
                    index2 = pointIndexs.First() + (index2 % pointIndexs.Last());
                }
                return;
            }

            // Otherwise the rim is walked in list order, recording where visibility flips and
            // stopping after the second flip. At each flip the visible side is taken: the current
            // index when the point just became visible, or index − 1 (which assumes consecutive
            // indexes) when it just became hidden. Example: T,T,F,F,T at indexes 10..14 gives
            // index1 = 11 and index2 = 14.
            bool? previousValue = null;
            for (int i = 0; i < pointIndexs.Count; i++) {

                // 通过可见性判断轮廓线索引。
                int index = pointIndexs[i];
                bool value = IsPointVisible(index);
                if (previousValue == null) {
                    previousValue = value;
                }

                // 通过两组数据查找到两次可见性值差异。
                if (previousValue.Value != value) {
                    if (!index1.HasValue) {
                        index1 = value ? pointIndexs[i] : pointIndexs[i] - 1;
                    } else if (!index2.HasValue) {
                        index2 = value ? pointIndexs[i] : pointIndexs[i] - 1;
                        break;
                    }
                    previousValue = value;
                }
            }

            // 当第二个值未找到时，设置其值。
            if (index1.HasValue && !index2.HasValue) {
                // With only one flip found, the rim's first index stands in as the second turning
                // point; with none, both stay null for the caller to handle.
                index2 = pointIndexs[0];
            }
        }

        /// <summary>
        /// 修正圆上点的可见性。
        /// </summary>
        /// <param name="indexes">圆上点的索引。</param>
        protected void CorrectVisibiliesOnCircle(IList<int> indexes) {
            // The first pass removes single-point spikes: a point whose value differs from both
            // neighbours takes the previous neighbour's value, so T,F,T becomes T,T,T. Writes
            // happen in place, so a corrected point serves as the left neighbour in the next
            // check.
            for (int i = 1; i < indexes.Count - 1; i++) {
                bool value1 = Visibiles[indexes[i - 1]];
                bool value2 = Visibiles[indexes[i]];
                bool value3 = Visibiles[indexes[i + 1]];
                if (value2 != value1 && value2 != value3) {
                    Visibiles[indexes[i]] = value1;
                }
            }

            // The second pass records up to three places where visibility flips, scanning from the
            // second point. They are stored as Positions indexes rather than list positions, and
            // -1 means not found.
            int visibilityIndex1 = -1;
            int visibilityIndex2 = -1;
            int visibilityIndex3 = -1;
            bool previousValue = Visibiles[indexes[0]];
            for (int i = 1; i < indexes.Count; i++) {
                bool value = Visibiles[indexes[i]];
                if (visibilityIndex1 == -1 && value != previousValue) {
                    previousValue = value;
                    visibilityIndex1 = indexes[i];
                } else if (visibilityIndex2 == -1 && value != previousValue) {
                    previousValue = value;
                    visibilityIndex2 = indexes[i];
                } else if (visibilityIndex3 == -1 && value != previousValue) {
                    visibilityIndex3 = indexes[i];
                }
            }

            // 尾接头。
            if (visibilityIndex1 != -1 && visibilityIndex2 == -1) {
                // With only one flip inside the list, the second boundary may lie across the seam
                // where the list ends and starts again. This scan compares the leading points with
                // the last point's value to find it.
                previousValue = Visibiles[indexes.Last()];
                for (int i = 0; i <= visibilityIndex1; i++) {
                    if (visibilityIndex2 == -1 && previousValue != Visibiles[indexes[i]]) {
                        visibilityIndex2 = indexes[i];
                    }
                }
            }

            // 当两个分界之间不足1/4或超过3/4圆周时，则设置它们为可见。
            // 且，不允许检测到第三组数据。
            if (visibilityIndex1 != -1 && visibilityIndex2 != -1) {
                // Delta counts index steps between the two boundaries, which equals rim steps when
                // the indexes are consecutive. With Smoothness 72 the limits are 72 / 4 = 18 and
                // 72 * 3 / 4 = 54, using integer division. Boundaries at 10 and 50 (delta 40) are
                // kept, while boundaries at 10 and 20 (delta 10) make the whole rim visible, as
                // does any third flip.
                int delta = Math.Abs(visibilityIndex1 - visibilityIndex2);
                if (delta < Smoothness / 4 || delta > Smoothness * 3 / 4 || visibilityIndex3 != -1) {
                    foreach (var index in indexes) {
                        Visibiles[index] = true;
                    }
                }
            }
        }

        /// <summary>
        /// 判断整数对应的坐标位置是否可见。
        /// </summary>
        protected bool IsPointVisible(int pointIndex) {
            // Any index outside Visibiles, negative or past the end, counts as visible, so an
            // empty list makes every point visible.
            return pointIndex < 0 || pointIndex >= Visibiles.Count || Visibiles[pointIndex];
        }

        /// <summary>
        /// 更新3D空间内几何体顶点的屏幕边界。
        /// </summary>
        private void UpdatePositionBounds() {
            // Bounds starts as default(Rect), a zero-size rect at the origin rather than
            // Rect.Empty, and the first comparison is made against that. BoundsChanged fires only
            // when the recomputed rect differs, carrying the old and new values.
            Rect oldBounds = Bounds;
            Rect newBounds = CalculateBounds();
            if (oldBounds != newBounds) {
                Bounds = newBounds;
                BoundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(oldBounds, newBounds));
            }
        }
    }
}
