/*
 * Provides the shared base for building 3D shapes inside a WPF Visual3D and projecting them onto
 * the screen of the owning Viewport3D. Subclasses fill Positions and Indices and supply edges,
 * lines, planes and a bounds geometry, and this base turns them into surface models, line models
 * and 2D projections. Update drives everything: when the owner's visual-to-screen matrix changes,
 * it caches that matrix and its inverse, rebuilds the per-vertex visibility list, recomputes the
 * screen Bounds (raising BoundsChanged) and asks the subclass for BoundsGeometry. Line and
 * visibility helpers read the cached matrices and the visibility list, so they reflect the state
 * left by the last successful Update.
 */
using Sytazo.Paint.Features.Elements.Geometry3D;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D {
    /// <summary>
    /// Positions and Indices start null, so subclasses must assign them before Update,
    /// CalculatePositionBounds or the surface methods iterate them.
    /// </summary>
    public abstract class GeometryBuilder {
        private IList<Point3D> _positions;
        /// <summary>
        /// Each inner list holds indices into Positions. ToSurfaces makes one surface per inner
        /// list, and ToSurface joins them all into one.
        /// </summary>
        private IList<List<int>> _indices;
        /// <summary>
        /// Screen-space rectangle of the projected Positions. Only UpdatePositionBounds replaces
        /// it, and only when the new value differs.
        /// </summary>
        private Rect _bounds;

        /// <summary>
        /// 图形的边界，通过 <see cref="CalculatePositionBounds"/> 计算得到
        /// </summary>
        public Rect Bounds {
            get => _bounds;
            private set => _bounds = value;
        }

        /// <summary>
        /// Set only at the end of a successful Update, from the subclass's UpdateBoundsGeometry, so
        /// it is null before then.
        /// </summary>
        private Geometry _boundsGeometry;
        /// <summary>
        /// Each constructor sets this to true. When it is false, Update leaves Visibiles untouched,
        /// so the list keeps whatever it last held (empty on a fresh builder, which IsPointVisible
        /// treats as all visible).
        /// </summary>
        private bool _isVisibilitySensitive;

        /// <summary>
        /// 包裹图形的几何信息，只是包裹图形，可能稍微大点，更建议去获取精确的几何图形（性能消耗会较大） 
        /// </summary>
        public Geometry BoundsGeometry {
            get => _boundsGeometry;
            private set => _boundsGeometry = value;
        }

        /// <summary>
        /// 是否保持可见性
        /// <para>
        ///     若为真，更新后就会对可见性进行判断
        /// </para>
        /// <para>
        ///     这个值应该谨慎关掉，关掉后无法正常判断顶点的可见性，并无法渲染高效的边界轮廓
        /// </para>
        /// </summary>
        public bool IsVisibilitySensitive {
            get => _isVisibilitySensitive;
            set => _isVisibilitySensitive = value;
        }

        /// <summary>
        /// Fixed at construction. Update returns false at once when it is null.
        /// </summary>
        private readonly Visual3D _owner;

        /// <summary>
        /// 元素的的根 <see cref="ModelVisual3D"/> 元素，可以通过这个元素计算捕获各种矩阵
        /// </summary>
        protected Visual3D Owner => _owner;

        #region Point3D
        /// <summary>
        /// Looked up from the owner in the constructor, and again in Update while it is still null,
        /// because the owner may not be inside a viewport yet.
        /// </summary>
        private Viewport3D _viewport;
        private Point3D _center;
        /// <summary>
        /// Number of steps around a full circle, used by GetPointAtCircle and by the quarter and
        /// three-quarter thresholds in CorrectVisibiliesOnCircle.
        /// </summary>
        private readonly int _smoothness;

        /// <summary>
        /// 视觉元素对应的 3D 视口
        /// </summary>
        protected Viewport3D Viewport {
            get => _viewport;
            private set => _viewport = value;
        }

        /// <summary>
        /// 3D 图形中心
        /// </summary>
        protected Point3D Center {
            get => _center;
            private set => _center = value;
        }

        /// <summary>
        /// 绘制 3D 组件的顶点数量
        /// </summary>
        protected int Smoothness => _smoothness;

        /// <summary>
        /// After UpdatePositionVisibles this holds one flag per Positions entry. Indices past its
        /// end count as visible in IsPointVisible.
        /// </summary>
        private IList<bool> _visibiles;

        /// <summary>
        /// 计算顶点是否可见，长度和 <see cref="GeometryBuilder.Positions"/> 长度相等
        /// </summary>
        protected IList<bool> Visibiles {
            get => _visibiles;
            private set => _visibiles = value;
        }

        /// <summary>
        /// 出现包围盒变化时触发
        /// </summary>
        public event ValueChangedEventHandler<Rect> BoundsChanged {
            add => _boundsChanged += value;

            remove => _boundsChanged -= value;
        }

        /// <summary>
        /// Backing delegate for BoundsChanged, raised only from UpdatePositionBounds.
        /// </summary>
        private ValueChangedEventHandler<Rect> _boundsChanged;
        #endregion

        /// <summary>
        /// Last visual-to-screen matrix accepted by Update, with its inverse on the next line. Both
        /// start as MathHelper.ZeroMatrix and always change together.
        /// </summary>
        private Matrix3D _visualToScreenMatrix = MathHelper.ZeroMatrix;
        private Matrix3D _screenToVisualMatrix = MathHelper.ZeroMatrix;
        /// <summary>
        /// Default step count. At 72 steps, each GetPointAtCircle delta is 1/72 of the full turn
        /// passed to MathHelper.
        /// </summary>
        protected static readonly int DefaultSmoothness = 72;
        protected static readonly Point3D DefaultCenter = default;
        protected static readonly Size3D DefaultSize = new Size3D(2, 2, 2);
        protected static readonly double DefaultRadius = 1;
        protected static readonly double DefaultHeight = 2;

        /// <summary>
        /// 返回一个包裹体的几何体，外部可以获取这个对象计算是否被击中或者复合判断
        /// </summary>
        /// <returns></returns>
        public abstract Model3DGroup ToEdges(double thickness);

        /// <summary>
        /// 返回一个线条的描述，通过这个线条描述，计算相应的屏幕位置
        /// </summary>
        /// <returns></returns>
        public abstract IList<Line3DProjection> ToLines();

        /// <summary>
        /// 返回多个平面的描述，通过这个描述可以直接转化为相应屏幕位置的路径组成的 <see cref="Geometry"/>
        /// </summary>
        /// <returns></returns>
        public abstract IList<Plane3DProjection> ToPlanes();

        /// <summary>
        /// 几何体所有的点，如果生成几何体的过程没有改变模型空间，就是那个坐标系的 位置，如果改变了去其他坐标系 的，相应点也会改变
        /// </summary>
        /// <seealso cref="Point3D"/>
        public IList<Point3D> Positions {
            get => _positions;
            protected set => _positions = value;
        }

        /// <summary>
        /// 图形下所有的三角面点，如果只要了解图形里到底有多少三角面，就是索引到点列表里的每个索引
        /// </summary>
        /// <seealso cref="Positions"/>
        public IList<List<int>> Indices {
            get => _indices;
            protected set => _indices = value;
        }

        #region Events 事件（UpdateBoundsGeometry）

        /// <summary>
        /// 更新此对象的范围，边界仅仅只是画边界的时候更加好用，但是和实際的 图像会有一定偏差（实际图像会更加精细）
        /// </summary>
        /// <returns></returns>
        public abstract Geometry UpdateBoundsGeometry();

        #endregion

        #region Ctor

        /// <summary>
        /// 构造一个几何图形导航
        /// </summary>
        /// <param name="owner"></param>
        protected GeometryBuilder(Visual3D owner)
            : this(owner, DefaultSmoothness) {
        }

        /// <summary>
        /// 构造一个几何图形导航
        /// </summary>
        /// <param name="owner"></param>
        protected GeometryBuilder(Visual3D owner, int smoothness) {
            _owner = owner;
            Viewport = Visual3DHelper.GetViewport3D(Owner);
            Center = DefaultCenter;
            _smoothness = smoothness;
            IsVisibilitySensitive = true;
            // Starts empty, so IsPointVisible reports every point visible until a visibility pass
            // fills the list.
            Visibiles = new List<bool>();
        }

        /// <summary>
        /// 构造一个几何图形导航
        /// </summary>
        /// <param name="owner"></param>
        protected GeometryBuilder(Visual3D owner, Point3D center)
            : this(owner, center, DefaultSmoothness) {
        }

        /// <summary>
        /// 构造一个几何图形导航
        /// </summary>
        /// <param name="owner"></param>
        protected GeometryBuilder(Visual3D owner, Point3D center, int smoothness) {
            _owner = owner;
            Viewport = Visual3DHelper.GetViewport3D(Owner);
            Center = center;
            _smoothness = smoothness;
            IsVisibilitySensitive = true;
            Visibiles = new List<bool>();
        }

        #endregion

        #region Update
        /// <summary>
        /// 更新数据，如果『<see cref="Owner"/> 和 <see cref="Viewport"/> 不一致或者 <see cref="Owner"/> 转到根空间的矩阵 不一致就更新数据
        /// </summary>
        /// <returns>True 为需要重新更新界面，False 为界面和原来一致不需要重新更新</returns>
        public bool Update(bool isForced = false) {
            // Gives up without touching any state when there is no owner or no viewport can be
            // found.
            if (Owner == null) {
                return false;
            }

            if (Viewport == null) {
                Viewport = Visual3DHelper.GetViewport3D(Owner);
            }

            if (Viewport == null) {
                return false;
            }

            var visualToScreenTransform = Visual3DHelper.GetVisualToScreenTransform(Owner);

            // Skips the work when the matrix matches the cached one (unless isForced), and in
            // every case when it cannot be inverted, because the inverse is cached for line
            // creation. A scale of 0 on one axis has no inverse, so Update returns false even when
            // forced.
            if ((!isForced && MathHelper.IsEqual(visualToScreenTransform, _visualToScreenMatrix)) || !visualToScreenTransform.HasInverse) {
                return false;
            }

            // 不一样的话才更新
            var inverted = visualToScreenTransform;
            inverted.Invert();
            // Both matrices are stored before the visibility pass because UpdatePositionVisibles
            // builds its transform from _visualToScreenMatrix.
            _visualToScreenMatrix = visualToScreenTransform;
            _screenToVisualMatrix = inverted;

            if (IsVisibilitySensitive) {
                UpdatePositionVisibles();
            }

            // Bounds is refreshed before UpdateBoundsGeometry runs, so the subclass sees the new
            // matrices, visibilities and Bounds.
            UpdatePositionBounds();

            BoundsGeometry = UpdateBoundsGeometry();
            return true;
        }
        #endregion

        #region CalculateBounds
        /// <summary>
        /// Unions the screen point of every Positions entry, using the live transform from Owner to
        /// the Viewport3DVisual rather than the cached matrix. Returns Rect.Empty without a
        /// viewport or when TransformToAncestor gives null.
        /// </summary>
        public Rect CalculatePositionBounds() {
            var bounds = Rect.Empty;

            if (Viewport != null) {
                var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));

                if (generalTransform3DTo2D != null) {
                    foreach (var position in Positions) {
                        bounds.Union(generalTransform3DTo2D.Transform(position));
                    }
                }
            }

            return bounds;
        }

        /// <summary>
        /// Measures the owner's rendered content instead of Positions. The static Visual3D overload
        /// walks the owner's Content and Children, and true is passed so the owner's own Transform
        /// is not applied to its Content there.
        /// </summary>
        public Rect CalculateVertexBounds() {
            var bounds = Rect.Empty;

            if (Viewport != null) {
                var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));

                if (generalTransform3DTo2D != null) {
                    bounds.Union(CalculateBounds(generalTransform3DTo2D, Owner, true));
                }
            }

            return bounds;
        }

        /// <summary>
        /// Projects one model's mesh positions, moved by the model's own Transform chain, through
        /// the transform from Owner to the Viewport, not to the Viewport3DVisual that
        /// CalculatePositionBounds uses.
        /// </summary>
        public Rect CalculateBounds(Model3D model) {
            var bounds = Rect.Empty;

            if (Viewport != null) {
                var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport);

                if (generalTransform3DTo2D != null) {
                    bounds.Union(CalculateBounds(generalTransform3DTo2D, model, Matrix3D.Identity));
                }
            }

            return bounds;
        }

        /// <summary>
        /// Same walk as CalculateBounds(Model3D), but keeps the projected points as closed polyline
        /// figures, one per mesh, instead of one rectangle. Returns an empty PathGeometry without a
        /// viewport.
        /// </summary>
        public PathGeometry CalculateBoundsGeometry(Model3D model) {
            var result = new PathGeometry();

            if (Viewport != null) {
                var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport);

                if (generalTransform3DTo2D != null) {
                    result.AddGeometry(CalculateBoundsGeometry(generalTransform3DTo2D, model, Matrix3D.Identity));
                }
            }

            return result;
        }

        /// <summary>
        /// Screen direction of the model's first edge: the vector from the first to the second mesh
        /// position after projection. Returns (0,0) without a viewport.
        /// </summary>
        public Vector CalculateDirection(Model3D model) {
            var result = default(Vector);

            if (Viewport != null) {
                var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport);

                if (generalTransform3DTo2D != null) {
                    result = CalculateDirection(generalTransform3DTo2D, model, Matrix3D.Identity);
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the screen-space methods, this stays in 3D and starts from the owner's own
        /// Transform value (identity when null). The Viewport check only decides whether the normal
        /// is computed.
        /// </summary>
        public Vector3D CalculateNormal(Model3D model) {
            var result = default(Vector3D);

            var rootMatrix = Owner.Transform?.Value ?? Matrix3D.Identity;
            if (Viewport != null) {
                result = CalculateNormal(model, rootMatrix);
            }

            return result;
        }

        #region Static

        /// <summary>
        /// ignoreRootTransform leaves out the starting visual's Transform. Recursion into Children
        /// passes the default false, so each child applies its own Transform to its Content. Any
        /// Visual3D that is not a ModelVisual3D falls back to its descendant 3D bounds, projected
        /// as a box.
        /// </summary>
        public static Rect CalculateBounds(GeneralTransform3DTo2D transform, Visual3D visual, bool ignoreRootTransform = false) {
            var result = Rect.Empty;

            if (visual is ModelVisual3D visual3D) {
                if (visual3D.Content != null) {
                    var ma = ignoreRootTransform ? Matrix3D.Identity : visual3D.Transform.Value;

                    result.Union(CalculateBounds(transform, visual3D.Content, ma));
                }

                foreach (var item in visual3D.Children) {
                    result.Union(CalculateBounds(transform, item));
                }
            } else {
                result.Union(transform.TransformBounds(VisualTreeHelper.GetDescendantBounds(visual)));
            }

            return result;
        }

        /// <summary>
        /// Accumulates transforms down the model tree. Prepend puts the model's own Transform
        /// before the parent's matrix, so a point moves by the child's transform first, then by
        /// each ancestor's. Example: a parent translation of (10,0,0) and a child scale of 2 take
        /// (1,0,0) to (2,0,0), then to (12,0,0). Only MeshGeometry3D content contributes points;
        /// other model types add nothing.
        /// </summary>
        public static Rect CalculateBounds(GeneralTransform3DTo2D transform, Model3D model, Matrix3D rootMatrix) {
            var result = Rect.Empty;

            var rootMatrixTemp = Matrix3D.Identity;
            rootMatrixTemp.Prepend(rootMatrix);

            if (model.Transform != null) {
                rootMatrixTemp.Prepend(model.Transform.Value);
            }

            if (model is GeometryModel3D item) {
                if (item.Geometry is MeshGeometry3D meshWrapable) {
                    var matrixTransform3D = new MatrixTransform3D(rootMatrixTemp);

                    foreach (var positionTemp in meshWrapable.Positions) {
                        result.Union(transform.Transform(matrixTransform3D.Transform(positionTemp)));
                    }
                }
            } else if (model is Model3DGroup group) {
                foreach (var child in group.Children) {
                    result.Union(CalculateBounds(transform, child, rootMatrixTemp));
                }
            }

            return result;
        }

        /// <summary>
        /// Each mesh becomes one closed figure whose polyline follows the positions in stored
        /// order, starting at the first projected point, so each mesh needs at least one position.
        /// Groups merge their children's figures with AddGeometry.
        /// </summary>
        public static PathGeometry CalculateBoundsGeometry(GeneralTransform3DTo2D transform, Model3D model, Matrix3D rootMatrix) {
            var result = new PathGeometry();

            var rootMatrixTemp = Matrix3D.Identity;
            rootMatrixTemp.Prepend(rootMatrix);
            if (model.Transform != null) {
                rootMatrixTemp.Prepend(model.Transform.Value);
            }

            if (model is GeometryModel3D item) {
                if (item.Geometry is MeshGeometry3D meshWrapable) {
                    var matrixTransform3D = new MatrixTransform3D(rootMatrixTemp);

                    var points = new List<Point>();
                    foreach (var positionTemp in meshWrapable.Positions) {
                        points.Add(transform.Transform(matrixTransform3D.Transform(positionTemp)));
                    }

                    result.Figures.Add(new PathFigure(points.First(),
                        new List<PathSegment> {
                            new PolyLineSegment(points, true)
                        }, true));
                }
            } else if (model is Model3DGroup group) {
                foreach (var child in group.Children) {
                    result.AddGeometry(CalculateBoundsGeometry(transform, child, rootMatrixTemp));
                }
            }

            return result;
        }

        /// <summary>
        /// Needs at least two positions on the first mesh reached. For a group, children are tried
        /// in order and the first non-zero vector wins. A child whose first two points project to
        /// the same screen point counts as zero, and the search goes on.
        /// </summary>
        public static Vector CalculateDirection(GeneralTransform3DTo2D transform, Model3D model, Matrix3D rootMatrix) {
            var result = default(Vector);

            var rootMatrixTemp = Matrix3D.Identity;
            rootMatrixTemp.Prepend(rootMatrix);
            if (model.Transform != null) {
                rootMatrixTemp.Prepend(model.Transform.Value);
            }

            if (model is GeometryModel3D item) {
                if (item.Geometry is MeshGeometry3D meshWrapable) {
                    var matrixTransform3D = new MatrixTransform3D(rootMatrixTemp);

                    var point0 = transform.Transform(matrixTransform3D.Transform(meshWrapable.Positions[0]));
                    var point1 = transform.Transform(matrixTransform3D.Transform(meshWrapable.Positions[1]));

                    result = point1 - point0;
                }
            } else if (model is Model3DGroup group) {
                foreach (var child in group.Children) {
                    result = CalculateDirection(transform, child, rootMatrixTemp);
                    if (result != default) {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The normal is (p2 − p1) × (p0 − p1) from the first three transformed positions and is
        /// not normalised. Example: p0 (1,0,0), p1 (0,0,0) and p2 (0,1,0) give (0,1,0) × (1,0,0) =
        /// (0,0,−1). Groups return the first child's non-zero result.
        /// </summary>
        public static Vector3D CalculateNormal(Model3D model, Matrix3D rootMatrix) {
            var result = default(Vector3D);

            var rootMatrixTemp = Matrix3D.Identity;
            rootMatrixTemp.Prepend(rootMatrix);
            if (model.Transform != null) {
                rootMatrixTemp.Prepend(model.Transform.Value);
            }

            var matrixTransform3D = new MatrixTransform3D(rootMatrixTemp);
            if (model is GeometryModel3D item) {
                if (item.Geometry is MeshGeometry3D meshWrapable) {
                    var point0 = matrixTransform3D.Transform(meshWrapable.Positions[0]);
                    var point1 = matrixTransform3D.Transform(meshWrapable.Positions[1]);
                    var point2 = matrixTransform3D.Transform(meshWrapable.Positions[2]);

                    var a = point0 - point1;

                    result = Vector3D.CrossProduct(point2 - point1, a);
                }
            } else if (model is Model3DGroup group) {
                foreach (var child in group.Children) {
                    result = CalculateNormal(child, rootMatrixTemp);
                    if (result != default) {
                        break;
                    }
                }
            }

            return result;
        }
        #endregion

        #endregion

        #region Clone

        /// <summary>
        /// Copies the flags into a new list, so later updates that clear and refill Visibiles leave
        /// the returned snapshot unchanged.
        /// </summary>
        public IList<bool> DeepCloneVisibiles() {
            return Visibiles.ToList();
        }

        /// <summary>
        /// Stores the given list itself, not a copy. The next UpdatePositionVisibles clears and
        /// refills that same list object, and CorrectVisibiliesOnCircle writes into it.
        /// </summary>
        public void ApplyVisibiles(IList<bool> visibiles) {
            Visibiles = visibiles;
        }

        #endregion

        #region ToModel3D
        /// <summary>
        /// Builds one surface model per inner Indices list, all sharing the same Positions.
        /// </summary>
        public virtual Model3DGroup ToSurfaces() {
            var result = new Model3DGroup();

            foreach (var item in Indices) {
                result.Children.Add(SurfaceModel3DBuilder.CreateSurface(Positions, item));
            }

            return result;
        }

        /// <summary>
        /// Concatenates every Indices list, in order, into one index list and builds a single
        /// surface from it.
        /// </summary>
        public virtual GeometryModel3D ToSurface() {
            var result = new List<int>();
            foreach (var itemTemp in Indices) {
                result.AddRange(itemTemp);
            }

            return SurfaceModel3DBuilder.CreateSurface(Positions, result);
        }

        /// <summary>
        /// The base version returns an empty group; subclasses that have outlines override it.
        /// </summary>
        public virtual Model3DGroup ToOutlines(double thickness, int frequency) {
            return new Model3DGroup();
        }

        /// <summary>
        /// Returns an empty group unless a subclass overrides it.
        /// </summary>
        public virtual Model3DGroup ToSideSlices() {
            return new Model3DGroup();
        }
        #endregion

        #region 拓展（转换，创建线条）

        #region 拓展（点转换）
        /// <summary>
        /// Prefers the live Owner-to-Viewport3DVisual transform. Only without a viewport or
        /// transform does it fall back to the matrix cached by the last successful Update, dropping
        /// Z; before any such Update, that matrix still holds its starting value.
        /// </summary>
        public Point TransformToScreen(Point3D point3D) {
            if (Viewport != null) {
                var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));

                if (generalTransform3DTo2D != null) {
                    return generalTransform3DTo2D.Transform(point3D);
                }
            }

            var pointH = new MatrixTransform3D(_visualToScreenMatrix).Transform(point3D);
            return new Point(pointH.X, pointH.Y);
        }
        #endregion

        #region 拓展 3D 线条

        #region 拓展（线条源）
        /// <summary>
        /// Sets front and back materials alike, so the line looks the same from either side. The
        /// choice reads the visibility flag that LineModel3DBuilder stored on the model.
        /// </summary>
        public void ApplyMaterialToLine(GeometryModel3D model, Material visibleMaterial,
            Material invisibleMaterial) {
            if (LineModel3DBuilder.GetLine3DIsVisible(model)) {
                model.Material = visibleMaterial;
                model.BackMaterial = visibleMaterial;
            } else {
                model.Material = invisibleMaterial;
                model.BackMaterial = invisibleMaterial;
            }
        }
        #endregion

        #region 方法 - 多数构造会用到的方法
        /// <summary>
        /// Clears and rebuilds the list with one flag per Positions entry, in order, so index i
        /// always describes Positions[i]. It uses the cached matrix, which Update sets just before
        /// calling this.
        /// </summary>
        protected virtual void UpdatePositionVisibles() {
            Visibiles.Clear();

            var transformMatrix = new MatrixTransform3D(_visualToScreenMatrix);
            var viewport3DVisual = Viewport3DHelper.GetViewport3DVisual(Viewport);

            foreach (var item in Positions) {
                Visibiles.Add(Viewport3DHelper.IsVertexVisible(viewport3DVisual, item, transformMatrix));
            }
        }

        /// <summary>
        /// 把屏幕二维条坐标转化为视口中模型空间的坐标
        /// <para>
        ///     当视口中没有图形时，返回相应的投影坐标
        /// </para>
        /// <para>
        ///     当视口中有图形时，先找和基础图形顶点中最近的顶点，然后返回相应的顶点
        /// </para>
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        protected Point3D TransformToVisual(Point point) {
            // Tries three fallbacks in order. Without a viewport, the screen point is lifted to z
            // = 0. A hit on a mesh gives the exact hit point. Otherwise, the Positions entry whose
            // screen projection is nearest is returned.
            if (Viewport == null) {
                return new Point3D(point.X, point.Y, 0);
            }

            if (VisualTreeHelper.HitTest(Viewport, point) is RayMeshGeometry3DHitTestResult item) {
                return item.PointHit;
            }

            // Distances use TransformToScreen for each vertex, and Positions must be non-empty for
            // Min. Ties go to the lowest index because IndexOf returns the first match.
            var lengths = Positions.Select(x => {
                return (TransformToScreen(x) - point).Length;
            }).ToList();

            var index = lengths.IndexOf(lengths.Min());

            return Positions[index];
        }
        #endregion

        #region 边界线条
        /// <summary>
        /// 创建一个线条
        /// </summary>
        /// <param name="thickness">线条宽度</param>
        protected GeometryModel3D CreateLine(int startIndex, int endIndex, double thickness, int groupId) {
            // Both indices must lie within Positions, otherwise ArgumentOutOfRangeException is
            // thrown.
            if (startIndex < 0 || endIndex < 0) {
                throw new ArgumentOutOfRangeException();
            }

            if (startIndex >= Positions.Count || endIndex >= Positions.Count) {
                throw new ArgumentOutOfRangeException();
            }

            var start = Positions[startIndex];
            var end = Positions[endIndex];
            // The line model gets both cached matrices, so it reflects the view at the last
            // successful Update.
            var result = LineModel3DBuilder.CreateConedLine3D(start, end, thickness, _visualToScreenMatrix, _screenToVisualMatrix);

            // A line counts as visible only when both endpoints are visible. An index beyond the
            // visibility list counts as visible.
            var isAllPointsVisible = IsPointVisible(startIndex) && IsPointVisible(endIndex);

            LineModel3DBuilder.SetGroupId(result, groupId);
            LineModel3DBuilder.SetLine3DIsVisible(result, isAllPointsVisible);

            ApplyMaterialToLine(result, LineModel3DBuilder.DefaultVisibleMaterial,
                LineModel3DBuilder.DefaultInvisibleMaterial);

            return result;
        }

        /// <summary>
        /// Works like CreateLine but takes free points that have no visibility entry, so the line
        /// is always marked visible.
        /// </summary>
        protected GeometryModel3D CreateVisibleLine(Point3D start, Point3D end, double thickness, int groupId) {
            var result = LineModel3DBuilder.CreateConedLine3D(start, end, thickness, _visualToScreenMatrix, _screenToVisualMatrix);

            LineModel3DBuilder.SetGroupId(result, groupId);
            LineModel3DBuilder.SetLine3DIsVisible(result, true);

            ApplyMaterialToLine(result, LineModel3DBuilder.DefaultVisibleMaterial,
                LineModel3DBuilder.DefaultInvisibleMaterial);

            return result;
        }

        #region 产生投影线条

        /// <summary>
        /// 创建一个 线条投影 ，如果起始点和终点都可见并且中心点坐标可见时，可见性为True
        /// </summary>
        protected Line3DProjection CreateLine3DProjection(int startIndex, int endIndex, int groupFlag) {
            // Midpoint test. An empty visibility list means no data, so the midpoint counts as
            // visible. If every vertex is hidden, the midpoint counts as hidden without being
            // projected. Otherwise, the midpoint between the two endpoints is tested through the
            // cached matrix.
            bool IsCenterVisible() {
                if (Visibiles.Count == 0) {
                    return true;
                }

                if (Visibiles.All(x => {
                    return !x;
                })) {
                    return false;
                }

                var center = MathHelper.Center(Positions[startIndex], Positions[endIndex]);

                var transformMatrix = new MatrixTransform3D(_visualToScreenMatrix);
                return Viewport3DHelper.IsVertexVisible(Viewport3DHelper.GetViewport3DVisual(Viewport), center, transformMatrix);
            }

            // The && order skips the midpoint test when either endpoint is already hidden.
            // Example: if both endpoints are visible but the midpoint is reported hidden, the
            // result is false, so that edge is not marked visible.
            var isVisible = IsPointVisible(startIndex) && IsPointVisible(endIndex) && IsCenterVisible();

            return CreateLine3DProjection(startIndex, endIndex, groupFlag, isVisible);
        }

        /// <summary>
        /// 创建一个 线条投影
        /// </summary>
        protected Line3DProjection CreateLine3DProjection(int startIndex, int endIndex, int groupFlag, bool isVisible) {
            // Stores both model points and their screen points from TransformToScreen, which uses
            // the live transform when it can.
            if (startIndex < 0 || endIndex < 0) {
                throw new ArgumentOutOfRangeException();
            }

            if (startIndex >= Positions.Count || endIndex >= Positions.Count) {
                throw new ArgumentOutOfRangeException();
            }

            var p1 = Positions[startIndex];
            var p2 = Positions[endIndex];
            var s1 = TransformToScreen(p1);
            var s2 = TransformToScreen(p2);

            return new Line3DProjection(p1, p2, s1, s2, groupFlag, isVisible);
        }
        #endregion

        #endregion

        #region 拓展 2D / 3D 图形

        #region 计算图形中的坐标位置

        /// <summary>
        /// 针对以 Y 轴为法线的圆上，找到所有 Positions 中的点
        /// <para>
        ///     delta 为 0 代表和 X 轴平行，按照逆时针递增直到接近 360 度
        /// </para>
        /// <para>
        ///     Y 底面为 y
        /// </para>
        /// </summary>
        protected Point3D GetPointAtCircle(double radius, int delta, double y) {
            // Example with Smoothness 72: delta 18 passes 18/72, a quarter of
            // MathHelper.DegreeOfDoublePi, and delta 72 comes back to the start.
            return MathHelper.GetPointAtCircle(radius, delta * MathHelper.DegreeOfDoublePi / Smoothness, y);
        }

        /// <summary>
        /// 找到相应圆/球面的切点
        /// </summary>
        protected void CalculateCircleTurnings(IList<int> pointIndexes, Point3D center, ref int? index1, ref int? index2) {
            // Works in screen space, storing the squared distance from the projected centre to
            // each listed point, keyed by point index. A repeated index is counted once, and an
            // out-of-range index throws IndexOutOfRangeException.
            var pointCenter = TransformToScreen(center);

            var cutDictionary = new Dictionary<int, double>(); // 下标 + 相应长度平方
            foreach (var itemTemp in pointIndexes) {
                if (itemTemp < 0 || itemTemp >= Positions.Count) {
                    throw new IndexOutOfRangeException();
                }

                var pointTemp = Positions[itemTemp];

                if (!cutDictionary.ContainsKey(itemTemp)) {
                    cutDictionary.Add(itemTemp, (pointCenter - TransformToScreen(pointTemp)).LengthSquared);
                }
            }

            var pairs = cutDictionary.OrderByDescending(x => {
                return x.Value;
            }).ToArray();

            // pairs is sorted by distance, largest first, so max belongs to the farthest point and
            // min to the nearest. pointIndexes must not be empty.
            var min = pairs.Last().Value;
            var max = pairs.First().Value;
            var count = pointIndexes.Count;

            // 元素不可能出现 90 度的角度，因此可以开始获取相应的夹角
            if (min / max < 0.01f && count >= 2) {
                index1 = pairs[0].Key;
                index2 = index1 + count / 2;

                if (index2 > pointIndexes.Last()) {
                    // This wrap assumes pointIndexes is a contiguous ascending run. For indices
                    // 0..71 and index2 = 86, it gives 0 + (86 - 0) % 72 = 14.
                    index2 = pointIndexes.First() + (index2 - pointIndexes.First()) % count;
                }

                return;
            }

            // 通过可见性分布获取
            var visibility = default(bool?);
            for (var i = 0; i < pointIndexes.Count; i++) {
                var item = pointIndexes[i];

                var temp = IsPointVisible(item);

                visibility ??= temp;
                if (visibility.Value != temp) // 出现了模糊界限
                {
                    // Only null slots are filled, so values passed in non-null are kept. The
                    // return after setting index2 stops the walk at the second flip.
                    if (index1 == null) {
                        index1 = temp ? pointIndexes[i] : pointIndexes[i] - 1;
                    } else if (index2 == null) {
                        index2 = temp ? pointIndexes[i] : pointIndexes[i] - 1;
                        return;
                    }

                    visibility = temp;
                }
            }

            // With only one flip, the other boundary is the wrap from the end of the list back to
            // its start, so the first listed index is used.
            if (index1 != null && index2 == null) {
                index2 = pointIndexes[0];
            }
        }

        /// <summary>
        /// 在给定点集里，如果只有向前推进最近一个点是可见的，然后其他的都是不可见的，因为可能渲染边界轮廓的问题，把这个点修改为可见
        /// </summary>
        protected void CorrectVisibiliesOnCircle(IList<int> indexes) {
            // The first pass removes single-point spikes: a flag that differs from both neighbours
            // takes the previous neighbour's value, so T F T becomes T T T. The loop runs left to
            // right on the live list, so a corrected flag becomes the 'last' value for the next
            // step. The first and last entries are never changed here.
            for (var i = 1; i < indexes.Count - 1; i++) {
                var last = Visibiles[indexes[i - 1]];
                var current = Visibiles[indexes[i]];
                var next = Visibiles[indexes[i + 1]];

                if (current != last && current != next) {
                    Visibiles[indexes[i]] = last;
                }
            }

            var index1 = -1;
            var index2 = -1;
            var index3 = -1;

            // The second pass records, in list order, the point index at the first and second
            // visibility changes. index3 is any later entry that differs from the value after the
            // second change, marking a third change.
            var temp = Visibiles[indexes[0]];
            for (var i = 1; i < indexes.Count; i++) {
                var itemTemp = Visibiles[indexes[i]];

                if (index1 == -1 && itemTemp != temp) // 初始点是和头同个可见性，一但出现改动，则记录（一个地方出现不同可见性）
                {
                    temp = itemTemp;
                    index1 = indexes[i];
                } else if (index2 == -1 && itemTemp != temp) // 两个地方出现不同可见性，则记录
                  {
                    temp = itemTemp;
                    index2 = indexes[i];
                } else if (index3 == -1 && itemTemp != temp) {
                    index3 = indexes[i];
                }
            }

            // With only one change found, the matching boundary lies across the wrap. The scan
            // therefore looks from the list start for the first entry whose flag differs from the
            // last entry's.
            if (index1 != -1 && index2 == -1) {
                temp = Visibiles[indexes.Last()];
                for (var i = 0; i <= index1; i++) {
                    if (index2 == -1 && temp != Visibiles[indexes[i]]) {
                        index2 = indexes[i];
                    }
                }
            }

            // The two change points are expected to split the ring roughly in half; with
            // Smoothness 72 they must be 18 to 54 steps apart (72/4 and 72*3/4). If they are
            // closer, farther apart, or a third change exists, every listed point is set visible.
            if (index1 != -1 && index2 != -1) {
                var c = Math.Abs(index1 - index2);

                if (c < Smoothness / 4 || c > Smoothness * 3 / 4 || index3 != -1) // 意味着全黑
                {
                    foreach (var item in indexes) {
                        Visibiles[item] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Indices outside the list count as visible, as does any index while the list is empty, so
        /// a shape never given visibility data draws everything as visible.
        /// </summary>
        protected bool IsPointVisible(int pointIndex) {
            return pointIndex < 0 || pointIndex >= Visibiles.Count || Visibiles[pointIndex];
        }
        #endregion
        #endregion

        #endregion

        #endregion

        #region Update

        /// <summary>
        /// Compares against the previous Bounds and raises BoundsChanged with the old and new
        /// values only when they differ. The first call compares against the default Rect.
        /// </summary>
        private void UpdatePositionBounds() {
            var lastBounds = Bounds;
            var calculationBounds = CalculatePositionBounds();

            if (lastBounds != calculationBounds) {
                Bounds = calculationBounds;

                _boundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(lastBounds, calculationBounds));
            }
        }
        #endregion
    }
}
