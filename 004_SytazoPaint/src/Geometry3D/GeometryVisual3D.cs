/*
 * Base for shapes drawn in a Viewport3D from a GeometryBuilder. Assigning a builder, or changing a
 * visibility or smoothness property, rebuilds everything: surfaces go into a front group and a
 * matching back group, lines are regenerated into Lines, and Bounds is refreshed with a
 * BoundsChanged event when it differs. Line and fill properties reapply only their own materials.
 * Per-frame and forced updates rebuild only when the builder's Update returns true, and
 * FillSurface paints the surface under a point found by hit testing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.UI.Animation;

namespace Sytazo.Paint.Geometry3D
{
    public abstract class GeometryVisual3D : RenderingModelVisual3D
    {
        #region Dependency Properties

        /// <summary>
        /// Each property's callback picks its own refresh: Smoothness and the two visibility flags
        /// rebuild geometry, LineThickness rebuilds lines and raises BoundsChanged, LineBrush and
        /// FillBrushes reapply materials, and the sensitivity flag is only pushed to the builder.
        /// Callbacks do not run for the default values.
        /// </summary>
        public static readonly DependencyProperty SmoothnessProperty = DependencyProperty.Register(
            "Smoothness", typeof (int), typeof (GeometryVisual3D),
            new PropertyMetadata(100, (o, args) => ((GeometryVisual3D) o).UpdateGeometryAndBounds()));

        public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register(
            "LineThickness", typeof (double), typeof (GeometryVisual3D),
            new PropertyMetadata(2.0, (o, args) => ((GeometryVisual3D) o).UpdateLinesAndBounds()));

        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
            "LineBrush", typeof (Brush), typeof (GeometryVisual3D),
            new PropertyMetadata(Brushes.Black, (o, args) => ((GeometryVisual3D) o).ApplyLineBrushToEdgesAndOutlines()));

        public static readonly DependencyProperty FillBrushesProperty = DependencyProperty.Register(
            "FillBrushes", typeof (IList<Brush>), typeof (GeometryVisual3D),
            new PropertyMetadata(null, (o, args) => ((GeometryVisual3D) o).ApplyFillBrushToSurfaces()));

        public static readonly DependencyProperty IsSurfaceVisibleProperty = DependencyProperty.Register(
            "IsSurfaceVisible", typeof (bool), typeof (GeometryVisual3D),
            new PropertyMetadata(true, (o, args) => ((GeometryVisual3D) o).UpdateGeometryAndBounds()));

        public static readonly DependencyProperty IsLineVisibleProperty = DependencyProperty.Register(
            "IsLineVisible", typeof (bool), typeof (GeometryVisual3D),
            new PropertyMetadata(true, (o, args) => ((GeometryVisual3D) o).UpdateGeometryAndBounds()));

        public static readonly DependencyProperty IsLineVisibilitySensitiveProperty = DependencyProperty.Register(
            "IsLineVisibilitySensitive", typeof (bool), typeof (GeometryVisual3D),
            new PropertyMetadata(true, (o, args) => ((GeometryVisual3D) o).UpdateVisibilitySensitive()));

        #endregion Dependency Properties

        private GeometryBuilder _builder;

        #region Properties

        /// <summary>
        /// Size of geometry
        /// </summary>
        public abstract Size3D GeometrySize { get; set; }

        /// <summary>
        /// Smoothness of geometry, Curve and Sphere related only
        /// </summary>
        public int Smoothness
        {
            get { return (int) GetValue(SmoothnessProperty); }
            set { SetValue(SmoothnessProperty, value); }
        }

        /// <summary>
        /// The Line Thickness
        /// </summary>
        public double LineThickness
        {
            get { return (double) GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }

        /// <summary>
        /// Brush of lines
        /// </summary>
        public Brush LineBrush
        {
            get { return (Brush) GetValue(LineBrushProperty); }
            set { SetValue(LineBrushProperty, value); }
        }

        /// <summary>
        /// Brushes of Surfaces, which count should be correspond to surfaces count, or the brush will be get/set without effect
        /// </summary>
        public IList<Brush> FillBrushes
        {
            get { return (IList<Brush>) GetValue(FillBrushesProperty); }
            set { SetValue(FillBrushesProperty, value); }
        }

        /// <summary>
        /// Whether lines are visible
        /// </summary>
        public bool IsLineVisible
        {
            get { return (bool) GetValue(IsLineVisibleProperty); }
            set { SetValue(IsLineVisibleProperty, value); }
        }

        /// <summary>
        /// Whether the line visibility can influence by other visores in the same viewport 
        /// </summary>
        public bool IsLineVisibilitySensitive
        {
            get { return (bool) GetValue(IsLineVisibilitySensitiveProperty); }
            set { SetValue(IsLineVisibilitySensitiveProperty, value); }
        }

        /// <summary>
        /// Whether surface are visible
        /// </summary>
        public bool IsSurfaceVisible
        {
            get { return (bool) GetValue(IsSurfaceVisibleProperty); }
            set { SetValue(IsSurfaceVisibleProperty, value); }
        }

        /// <summary>
        /// Geometry Builder to provide geometry data
        /// </summary>
        public GeometryBuilder GeometryBuilder
        {
            get { return _builder; }
            // Carries the old builder's DeepCloneVisibiles list and the sensitivity setting over
            // to the new builder before rebuilding, so a size change that swaps builders keeps
            // those flags. Assigning the same instance does nothing; the new value must not be
            // null, as it is dereferenced straight after assignment.
            protected set
            {
                if (_builder == value) return;
                IList<bool> visibiles = null;
                if (_builder != null)
                {
                    visibiles = _builder.DeepCloneVisibiles();
                }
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
        /// Get bounds of geometry
        /// </summary>
        public Rect Bounds { get; private set; }
        /// <summary>
        /// Raised with old and new bounds from UpdateGeometryAndBounds, and with the same rectangle
        /// as both values by UpdateLinesAndBounds.
        /// </summary>
        public event ValueChangedEventHandler<Rect> BoundsChanged;

        /// <summary>
        /// Get Lines on Last updated
        /// </summary>
        public IEnumerable<Line3DProjection> Lines = new List<Line3DProjection>();

        /// <summary>
        /// Receives the Lines collection itself, which UpdateLines clears and refills in place
        /// through an IList cast, so any value assigned to Lines must implement
        /// IList&lt;Line3DProjection&gt;.
        /// </summary>
        public event Action<IEnumerable<Line3DProjection>> LinesUpdated;

        #endregion Properties

        #region Children

        /// <summary>
        /// Surfaces and BackSurfaces hold matching models at the same index: front ones get only a
        /// front material, back ones only a back material. Edges and Outlines are walked by
        /// ApplyLineBrushToEdgesAndOutlines, which requires their children to be Model3DGroup.
        /// </summary>
        protected Model3DGroup Surfaces = new Model3DGroup();
        private Model3DGroup BackSurfaces { get; } = new Model3DGroup();
        protected Model3DGroup Edges = new Model3DGroup();
        protected Model3DGroup Outlines = new Model3DGroup();

        #endregion Children

        protected GeometryVisual3D()
        {
            Content = new Model3DGroup
            {
                Children = new Model3DCollection {BackSurfaces, Surfaces}
            };
        }

        public Point VisualToScreen(Point3D point)
        {
            return GeometryBuilder.TransformToScreen(point);
        }

        /// <summary>
        /// Fill brush to surface, Do hit test on rendering host, tho should be correctly connected to a <see cref="Viewport3D"/>
        /// </summary>
        public bool FillSurface(Brush brush, Point point)
        {
            var viewport3D = Visual3DHelper.GetViewport3D(this);
            if (viewport3D == null)
            {
                return false;
            }
            // When the viewport's parent is a UIElement the point is taken in its coordinates and
            // translated into viewport coordinates before the hit test; otherwise it is used as
            // given.
            var uiElement = viewport3D.Parent as UIElement;
            if (uiElement != null)
            {
                point = uiElement.TranslatePoint(point, viewport3D);
            }
            var hitResult = VisualTreeHelper.HitTest(viewport3D, point) as RayHitTestResult;
            var hitModel = hitResult?.ModelHit as GeometryModel3D;
            if (hitModel != null)
            {
                // Only models found in Surfaces count: anything else gives index -1 and returns
                // false. With three surfaces and a FillBrushes list of length 2, a hit on surface
                // 2 also returns false. On success the brush is written into the existing list,
                // which does not raise the FillBrushes callback.
                var index = Surfaces.Children.IndexOf(hitModel);
                if (index >= 0 && FillBrushes.Count > index)
                {
                    FillSurface(hitModel, brush);

                    var backModel = (GeometryModel3D) BackSurfaces.Children[index];
                    FillBackSurface(backModel, brush);
                    FillBrushes[index] = brush;
                    return true;
                }
                return false;
            }
            return false;
        }

        public void ForceToUpdate()
        {
            // Passes true to the builder's Update, where the per-frame path passes false; in both,
            // lines must be visible and a rebuild happens only when Update returns true.
            if (IsLineVisible && GeometryBuilder != null && GeometryBuilder.Update(true))
            {
                UpdateGeometryAndBounds();
            }
        }

        protected override void OnCompositionTargetRendering() //Called by composition target
        {
            // Runs each frame only while IsLiveRendering is on.
            if (IsLineVisible && GeometryBuilder != null && GeometryBuilder.Update(false))
            {
                UpdateGeometryAndBounds();
            }
        }

        private void UpdateLines()
        {
            // Lines is cleared even when lines are hidden or no builder is set, leaving an empty
            // collection; the material step and LinesUpdated run only when lines are rebuilt.
            var lines = (IList<Line3DProjection>) Lines;
            lines.Clear();
            if (GeometryBuilder != null && IsLineVisible)
            {
                foreach (var line in GeometryBuilder.ToLines())
                {
                    lines.Add(line);
                }
                ApplyLineBrushToEdgesAndOutlines();
            }
        }

        private void UpdateSurfaces()
        {
            Surfaces.Children.Clear();
            BackSurfaces.Children.Clear();
            if (GeometryBuilder != null && IsSurfaceVisible)
            {
                // ToSurfaces is called once per group, so the two groups are filled separately;
                // FillSurface and ApplyFillBrushToSurfaces pair them by index, which relies on
                // both calls returning models in the same order.
                foreach (Model3D model3D in GeometryBuilder.ToSurfaces().Children)
                {
                    Surfaces.Children.Add(model3D);
                }
                foreach (Model3D model3D in GeometryBuilder.ToSurfaces().Children)
                {
                    BackSurfaces.Children.Add(model3D);
                }
                ApplyFillBrushToSurfaces();
            }
        }

        private void UpdateVisibilitySensitive()
        {
            if (_builder != null)
            {
                _builder.IsVisibilitySensitive = IsLineVisibilitySensitive;
            }
        }

        private void UpdateLinesAndBounds()
        {
            UpdateLines();
            if (GeometryBuilder != null)
            {
                var rect = GeometryBuilder.Bounds;
                // Bounds is not reassigned here, and the event carries the builder's rectangle as
                // both the old and the new value.
                var valuableEventArgs = new ValueChangeEventArgs<Rect>(rect, rect);
                BoundsChanged?.Invoke(this, valuableEventArgs);
            }
        }

        private void UpdateGeometryAndBounds()
        {
            UpdateSurfaces();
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

        private void ApplyLineBrushToEdgesAndOutlines()
        {
            // The same transparent front and back materials go to every line model; LineBrush
            // itself is not read here. The casts require each child of Edges and Outlines to be a
            // Model3DGroup, while grandchildren that are not GeometryModel3D are skipped.
            var frontMaterial = new DiffuseMaterial(Brushes.Transparent);
            var backMaterial = new DiffuseMaterial(Brushes.Transparent);

            foreach (var edge in Edges.Children)
            {
                foreach (var model3D in ((Model3DGroup) edge).Children)
                {
                    var geometryModel3D = model3D as GeometryModel3D;
                    if (geometryModel3D != null)
                    {
                        GeometryBuilder?.ApplyMaterialToLine(geometryModel3D, frontMaterial, backMaterial);
                    }
                }
            }

            foreach (var outline in Outlines.Children)
            {
                foreach (var model3D in ((Model3DGroup) outline).Children)
                {
                    var geometryModel3D = model3D as GeometryModel3D;
                    if (geometryModel3D != null)
                    {
                        GeometryBuilder?.ApplyMaterialToLine(geometryModel3D, frontMaterial, backMaterial);
                    }
                }
            }

            // Raised even when Edges and Outlines are empty, after every line rebuild and every
            // LineBrush change.
            LinesUpdated?.Invoke(Lines);
        }

        // Fill surface with specified brush
        private void ApplyFillBrushToSurfaces()
        {
            var surfaces = Surfaces.Children.OfType<GeometryModel3D>().ToArray();
            var backSurfaces = BackSurfaces.Children.OfType<GeometryModel3D>().ToArray();
            // When no brushes are set, a transparent list with one entry per surface is created,
            // so three surfaces give three transparent brushes. Assigning it triggers this method
            // again through the FillBrushes callback, and the outer loop then repeats the same
            // painting.
            if (FillBrushes == null)
            {
                FillBrushes = new List<Brush>(surfaces.Length);
                for (int i = 0; i < surfaces.Length; i++)
                {
                    FillBrushes.Add(Brushes.Transparent);
                }
            }
            // Only indexes present in both the brush list and the surfaces are painted: with 5
            // brushes and 3 surfaces, brushes 3 and 4 are ignored; with 2 brushes and 3 surfaces,
            // surface 2 keeps its material. backSurfaces must be at least as long as surfaces.
            for (int i = 0; i < FillBrushes.Count; i++)
            {
                if (i < surfaces.Length)
                {
                    FillSurface(surfaces[i], FillBrushes[i]);
                    FillBackSurface(backSurfaces[i], FillBrushes[i]);
                }
            }
        }

        private void FillSurface(GeometryModel3D model3D, Brush brush)
        {
            // Clearing BackMaterial makes the front model render only its front faces;
            // FillBackSurface does the reverse, so together the pair paints both sides of a
            // surface. When surfaces are hidden the brush is replaced by transparent.
            model3D.Material = new DiffuseMaterial(IsSurfaceVisible ? brush : Brushes.Transparent);
            model3D.BackMaterial = null;
        }

        private void FillBackSurface(GeometryModel3D model3D, Brush brush)
        {
            model3D.Material = null;
            model3D.BackMaterial = new DiffuseMaterial(IsSurfaceVisible ? brush : Brushes.Transparent);
        }
    }
}
