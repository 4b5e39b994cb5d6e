using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// A solid drawn from its <see cref="GeometryBuilder"/>: filled faces (front and back), edges
    /// projected to the screen for the viewport to draw, and the fills of each face and each group
    /// of edges. Every rendered frame the builder is asked whether the view changed; if so the
    /// faces, edges and bounds are rebuilt.
    /// </summary>
    public abstract class GeometryVisual3D : RenderingModelVisual3D
    {
        #region Dependency Properties

        public static readonly DependencyProperty SmoothnessProperty = DependencyProperty.Register(
            "Smoothness", typeof(int), typeof(GeometryVisual3D), new PropertyMetadata(72));

        public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register(
            "LineThickness", typeof(double), typeof(GeometryVisual3D),
            new PropertyMetadata(2.0, (o, args) => ((GeometryVisual3D)o).UpdateLinesAndBounds()));

        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
            "LineBrush", typeof(Brush), typeof(GeometryVisual3D),
            new PropertyMetadata(Brushes.Black, (o, args) => ((GeometryVisual3D)o).ApplyLineBrushToAllGroups()));

        public static readonly DependencyProperty IsLineVisibilitySensitiveProperty = DependencyProperty.Register(
            "IsLineVisibilitySensitive", typeof(bool), typeof(GeometryVisual3D),
            new PropertyMetadata(true, (o, args) => ((GeometryVisual3D)o).UpdateVisibilitySensitive()));

        /// <summary>
        /// The face a surface model (or group of slices) stands for, the index into
        /// <see cref="SurfaceBrushes"/>.
        /// </summary>
        public static readonly DependencyProperty SurfaceIdProperty = DependencyProperty.RegisterAttached(
            "SurfaceId", typeof(int), typeof(GeometryVisual3D), new PropertyMetadata(-1));

        #endregion Dependency Properties

        private GeometryBuilder _builder;
        private bool _isExpanding;
        private Dictionary<int, Brush> _lineBrushes = new();
        private IList<SurfaceInfo> _surfaceBrushes = new List<SurfaceInfo>();
        private readonly Model3DGroup _backSurfaces = new();
        private readonly List<Line3DProjection> _lines = new();

        protected GeometryVisual3D()
        {
            Content = new Model3DGroup
            {
                Children = new Model3DCollection { _backSurfaces, Surfaces }
            };
        }

        #region Properties

        /// <summary>
        /// Size of geometry
        /// </summary>
        public abstract Size3D GeometrySize { get; set; }

        /// <summary>
        /// The number of steps round a curved solid, as its builder makes it.
        /// </summary>
        public int Smoothness
        {
            get => (int)GetValue(SmoothnessProperty);
            set => SetValue(SmoothnessProperty, value);
        }

        public double LineThickness
        {
            get => (double)GetValue(LineThicknessProperty);
            set => SetValue(LineThicknessProperty, value);
        }

        /// <summary>
        /// The brush of every edge; setting it recolours all groups of edges.
        /// </summary>
        public Brush LineBrush
        {
            get => (Brush)GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }

        /// <summary>
        /// Whether edges hidden behind the solid are told apart from those in sight.
        /// </summary>
        public bool IsLineVisibilitySensitive
        {
            get => (bool)GetValue(IsLineVisibilitySensitiveProperty);
            set => SetValue(IsLineVisibilitySensitiveProperty, value);
        }

        /// <summary>
        /// Whether the solid has been opened into its net.
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Whether the solid is opening, open or closing; its faces are then built as they unfold.
        /// </summary>
        public bool IsExpanding
        {
            get => _isExpanding;
            set
            {
                if (_isExpanding == value)
                {
                    return;
                }

                _isExpanding = value;
                UpdateGeometryAndBounds();
            }
        }

        /// <summary>
        /// Geometry Builder to provide geometry data; a new one keeps the edge visibility of the old.
        /// </summary>
        public GeometryBuilder GeometryBuilder
        {
            get => _builder;
            protected set
            {
                if (_builder == value) return;
                IList<bool> visibiles = _builder?.DeepCloneVisibiles();
                _builder = value;
                _builder.IsVisibilitySensitive = IsLineVisibilitySensitive;
                if (visibiles != null)
                {
                    _builder.ApplyVisibiles(visibiles);
                }

                UpdateGeometryAndBounds();
            }
        }

        /// <summary>
        /// The screen bounds of the solid, as of its last update.
        /// </summary>
        public Rect Bounds { get; private set; }

        /// <summary>
        /// The screen bounds of the faces where they are now, as they unfold.
        /// </summary>
        public Rect ExpandedBounds => GeometryBuilder?.CalculateBounds(Surfaces) ?? Rect.Empty;

        public event ValueChangedEventHandler<Rect> BoundsChanged;

        /// <summary>
        /// The edges on the screen as of the last update.
        /// </summary>
        public IList<Line3DProjection> Lines => _lines;

        public event Action<IEnumerable<Line3DProjection>> LinesUpdated;

        /// <summary>
        /// The faces on the screen, worked out on each read.
        /// </summary>
        public IList<Plane3DProjection> Planes => GeometryBuilder?.ToPlanes() ?? new List<Plane3DProjection>();

        /// <summary>
        /// The brush of each group of edges; a group not listed takes <see cref="LineBrush"/>.
        /// </summary>
        public IDictionary<int, Brush> LineBrushes
        {
            get => _lineBrushes;
            set
            {
                _lineBrushes = new Dictionary<int, Brush>(value ?? new Dictionary<int, Brush>());
                AddMissingLineBrushes();
                LinesUpdated?.Invoke(Lines);
            }
        }

        /// <summary>
        /// The fill of each face, by <see cref="SurfaceIdProperty"/>.
        /// </summary>
        public IList<SurfaceInfo> SurfaceBrushes
        {
            get => _surfaceBrushes;
            set
            {
                _surfaceBrushes = value ?? new List<SurfaceInfo>();
                ApplySurfaceBrushes();
            }
        }

        /// <summary>
        /// The front of the faces, one child per face.
        /// </summary>
        public Model3DGroup Surfaces { get; } = new();

        /// <summary>
        /// The faces seen from inside, one copy of each face in <see cref="Surfaces"/>, in the same order.
        /// </summary>
        public Model3DGroup BackSurfaces => _backSurfaces;

        #endregion Properties

        public static void SetSurfaceId(Model3D model, int value) => model.SetValue(SurfaceIdProperty, value);

        public static int GetSurfaceId(Model3D model) => (int)model.GetValue(SurfaceIdProperty);

        public Point VisualToScreen(Point3D point)
        {
            return GeometryBuilder.TransformToScreen(point);
        }

        /// <summary>
        /// A copy of the solid with the same shape, edges, fills and placing.
        /// </summary>
        public GeometryVisual3D DeepClone()
        {
            var clone = InnerDeepClone();
            clone.LineThickness = LineThickness;
            clone.LineBrush = LineBrush;
            clone.LineBrushes = LineBrushes;
            clone.SurfaceBrushes = SurfaceBrushes.Select(x => x?.DeepClone()).ToList();
            clone.Transform = Transform?.Clone();
            return clone;
        }

        /// <summary>
        /// Fills the face under a point of the viewport's parent.
        /// </summary>
        public bool FillSurface(Brush brush, Point point)
        {
            var viewport3D = Visual3DHelper.GetViewport3D(this);
            if (viewport3D == null)
            {
                return false;
            }

            if (viewport3D.Parent is UIElement parent)
            {
                point = parent.TranslatePoint(point, viewport3D);
            }

            var hitModel = (VisualTreeHelper.HitTest(viewport3D, point) as RayHitTestResult)?.ModelHit;
            return hitModel != null && FillSurface(brush, hitModel);
        }

        public bool FillSurface(Brush brush, Model3D surface)
        {
            var id = FindSurfaceId(surface);
            if (id < 0)
            {
                return false;
            }

            var info = id < SurfaceBrushes.Count ? SurfaceBrushes[id]?.DeepClone() ?? new SurfaceInfo() : new SurfaceInfo();
            info.ColorFill = brush;
            info.ImageFill = null;
            return SetSurfaceInfo(id, info);
        }

        public bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface)
        {
            var id = FindSurfaceId(surface);
            return id >= 0 && SetSurfaceInfo(id, surfaceInfo);
        }

        /// <summary>
        /// Recolours the group of the edge nearest a point of the viewport's parent, if one passes
        /// within the tolerance.
        /// </summary>
        public bool FillLine(Brush brush, Point point, double tolerance)
        {
            var viewport3D = Visual3DHelper.GetViewport3D(this);
            if (viewport3D?.Parent is UIElement parent)
            {
                point = parent.TranslatePoint(point, viewport3D);
            }

            var near = Lines
                .Select(line => (line, distance: DistanceToSegment(point, line.Start, line.End)))
                .Where(x => x.distance <= tolerance)
                .OrderBy(x => x.distance)
                .ToList();
            return near.Count > 0 && FillLine(brush, near[0].line);
        }

        public bool FillLine(Brush brush, Line3DProjection line)
        {
            _lineBrushes[line.GroupFlag] = brush;
            LinesUpdated?.Invoke(Lines);
            return true;
        }

        public void ForceToUpdate()
        {
            if (GeometryBuilder != null && GeometryBuilder.Update(true))
            {
                UpdateProjection();
            }
        }

        protected override void OnCompositionTargetRendering()
        {
            if (GeometryBuilder != null && GeometryBuilder.Update(false))
            {
                UpdateProjection();
            }
        }

        protected abstract GeometryVisual3D InnerDeepClone();

        /// <summary>
        /// The faces, one model (or group of slices) per face in face order.
        /// </summary>
        protected virtual Model3DGroup GetSurfaces()
        {
            return GeometryBuilder.ToSurfaces();
        }

        /// <summary>
        /// Where an image lies on each vertex of a face; null leaves the face without.
        /// </summary>
        protected virtual PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
        {
            return null;
        }

        /// <summary>
        /// The whole image over a four-cornered face, corner by corner in face order: a side face
        /// starts at its bottom left and runs counter-clockwise seen from outside, so the image stands upright.
        /// </summary>
        protected PointCollection GetRectTextureCoordinates()
        {
            return new PointCollection { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) };
        }

        /// <summary>
        /// The image's inscribed circle over a round face: its centre first, then each rim point.
        /// </summary>
        protected PointCollection GetCircleTextureCoordinates(IList<Point3D> points, double radius)
        {
            var result = new PointCollection { new Point(0.5, 0.5) };
            foreach (var p in points)
            {
                result.Add(new Point((p.X / radius + 1) / 2, (p.Z / radius + 1) / 2));
            }

            return result;
        }

        private int FindSurfaceId(Model3D surface)
        {
            foreach (Model3D child in Surfaces.Children.Concat(_backSurfaces.Children))
            {
                if (ReferenceEquals(child, surface) || child is Model3DGroup group && Contains(group, surface))
                {
                    return GetSurfaceId(child);
                }
            }

            return -1;
        }

        private static bool Contains(Model3DGroup group, Model3D model) =>
            group.Children.Any(x => ReferenceEquals(x, model) || x is Model3DGroup inner && Contains(inner, model));

        private bool SetSurfaceInfo(int id, SurfaceInfo info)
        {
            while (SurfaceBrushes.Count <= id)
            {
                SurfaceBrushes.Add(new SurfaceInfo());
            }

            SurfaceBrushes[id] = info;
            ApplySurfaceBrushes();
            return true;
        }

        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            var ab = b - a;
            var t = ab.LengthSquared > 0 ? Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / ab.LengthSquared)) : 0;
            return (p - (a + t * ab)).Length;
        }

        private void UpdateVisibilitySensitive()
        {
            if (_builder != null)
            {
                _builder.IsVisibilitySensitive = IsLineVisibilitySensitive;
            }
        }

        private void UpdateSurfaces()
        {
            Surfaces.Children.Clear();
            _backSurfaces.Children.Clear();
            if (GeometryBuilder == null)
            {
                return;
            }

            var surfaces = GetSurfaces();
            for (var i = 0; i < surfaces.Children.Count; i++)
            {
                var surface = surfaces.Children[i];
                if (GetSurfaceId(surface) < 0)
                {
                    SetSurfaceId(surface, i);
                }

                Surfaces.Children.Add(surface);
                _backSurfaces.Children.Add(surface.Clone());
            }

            ApplySurfaceBrushes();
        }

        /// <summary>
        /// Each face gets its fill: the image if it has one, else the texture, else its colour,
        /// else transparent (still hit by the pointer).
        /// </summary>
        private void ApplySurfaceBrushes()
        {
            void Apply(Model3D model, int id, bool isBack)
            {
                switch (model)
                {
                    case Model3DGroup group:
                        foreach (var child in group.Children)
                        {
                            Apply(child, id, isBack);
                        }

                        break;
                    case GeometryModel3D geometry:
                        var info = id >= 0 && id < SurfaceBrushes.Count ? SurfaceBrushes[id] : null;
                        var material = new DiffuseMaterial(info?.ImageFill ?? info?.Texture ?? info?.ColorFill ?? Brushes.Transparent);
                        geometry.Material = isBack ? null : material;
                        geometry.BackMaterial = isBack ? material : null;
                        if (geometry.Geometry is MeshGeometry3D { IsFrozen: false } mesh &&
                            CalculateTextureCoordinates(id, isBack) is { } coordinates)
                        {
                            mesh.TextureCoordinates = coordinates;
                        }

                        break;
                }
            }

            foreach (var surface in Surfaces.Children)
            {
                Apply(surface, GetSurfaceId(surface), false);
            }

            foreach (var surface in _backSurfaces.Children)
            {
                Apply(surface, GetSurfaceId(surface), true);
            }
        }

        private void UpdateLines()
        {
            _lines.Clear();
            if (GeometryBuilder != null)
            {
                _lines.AddRange(GeometryBuilder.ToLines());
                AddMissingLineBrushes();
            }

            LinesUpdated?.Invoke(Lines);
        }

        private void AddMissingLineBrushes()
        {
            foreach (var line in _lines.Where(x => !_lineBrushes.ContainsKey(x.GroupFlag)))
            {
                _lineBrushes[line.GroupFlag] = LineBrush;
            }
        }

        private void ApplyLineBrushToAllGroups()
        {
            foreach (var group in _lineBrushes.Keys.ToList())
            {
                _lineBrushes[group] = LineBrush;
            }

            LinesUpdated?.Invoke(Lines);
        }

        private void UpdateLinesAndBounds()
        {
            UpdateLines();
            if (GeometryBuilder != null)
            {
                var rect = GeometryBuilder.Bounds;
                BoundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(rect, rect));
            }
        }

        private void UpdateGeometryAndBounds()
        {
            UpdateSurfaces();
            UpdateProjection();
        }

        /// <summary>
        /// A new view changes the edges and bounds on screen but not the faces, which keep the
        /// transforms an unfolding gives them.
        /// </summary>
        private void UpdateProjection()
        {
            UpdateLines();
            if (GeometryBuilder != null)
            {
                var oldBounds = Bounds;
                var newBounds = GeometryBuilder.Bounds;
                if (oldBounds != newBounds)
                {
                    Bounds = newBounds;
                    BoundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(oldBounds, newBounds));
                }
            }
        }
    }
}
