/*
 * Hosts a 3D geometry visual in a WPF viewport, draws its projected outline lines over and under
 * the rendered surface, and can show rotation and resizing manipulators on top. The control has
 * five child visuals: dashed hidden lines, the base Viewport3DVisual holding the content and its
 * lights, solid visible lines, and two manipulator viewports that share the control's camera.
 * Bounds and line events from the content drive refitting of the control and redrawing of the
 * lines. Manipulator start, delta and completion events are passed on through this control's own
 * events, and refitting waits until a manipulation has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Mathematics;

namespace Sytazo.Paint.Geometry3D
{
    public sealed class GeometryViewport3D : Viewport3D, IManipulator
    {
        #region Dependency Properties & Propertes

        /// <summary>
        /// Changing this rebuilds the camera through InitializeCamera, so any camera position or
        /// direction set since then is replaced by the defaults.
        /// </summary>
        public static readonly DependencyProperty IsOrthogonalProperty =
            DependencyProperty.Register("IsOrthogonal", typeof(bool),
                typeof(GeometryViewport3D), new PropertyMetadata(true,
                    (o, args) => { ((GeometryViewport3D)o).OnIsOrthogonalChanged(); }));

        /// <summary>
        /// The change callback unhooks the old visual and hooks up the new one. The constructor
        /// sets this before any child visual exists, so the handlers it attaches must cope with
        /// missing visuals.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(GeometryVisual3D),
                typeof(GeometryViewport3D), new PropertyMetadata(null,
                    (o, args) => { ((GeometryViewport3D)o).OnContentChanged(args); }));

        public static readonly DependencyProperty IsLineVisibleProperty =
            DependencyProperty.Register("IsLineVisible", typeof(bool),
                typeof(GeometryViewport3D), new PropertyMetadata(true));

        public static readonly DependencyProperty IsSurfaceVisibleProperty =
            DependencyProperty.Register("IsSurfaceVisible", typeof(bool),
                typeof(GeometryViewport3D), new PropertyMetadata(false));

        /// <summary>
        /// Both manipulator flags share one callback, which adds or removes the manipulators and
        /// turns ClipToBounds off while either one is shown.
        /// </summary>
        public static readonly DependencyProperty IsRotationManipulatorVisibleProperty =
            DependencyProperty.Register("IsRotationManipulatorVisible", typeof(bool),
                typeof(GeometryViewport3D),
                new PropertyMetadata(false,
                    (o, args) => { ((GeometryViewport3D)o).OnManipulatorVisibleChanged(); }));

        public static readonly DependencyProperty IsResizingManipulatorVisibleProperty =
            DependencyProperty.Register("IsResizingManipulatorVisible", typeof(bool), typeof(GeometryViewport3D),
                new PropertyMetadata(false,
                    (o, args) => { ((GeometryViewport3D)o).OnManipulatorVisibleChanged(); }));

        /// <summary>
        /// Read only when the resizing manipulator is added, where it is copied into the
        /// manipulator's IsZVisibile; changing it later has no effect until the manipulator is
        /// removed and added again.
        /// </summary>
        public static readonly DependencyProperty IsZResizingEnabledProperty =
            DependencyProperty.Register("IsZResizingEnabled", typeof(bool), typeof(GeometryViewport3D),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsZRotationEnabledProperty =
            DependencyProperty.Register("IsZRotationEnabled", typeof(bool), typeof(GeometryViewport3D),
                new PropertyMetadata(true));

        public bool IsOrthogonal
        {
            get { return (bool)GetValue(IsOrthogonalProperty); }
            set { SetValue(IsOrthogonalProperty, value); }
        }

        public GeometryVisual3D Content
        {
            get { return (GeometryVisual3D)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public bool IsLineVisible
        {
            get { return (bool)GetValue(IsLineVisibleProperty); }
            set { SetValue(IsLineVisibleProperty, value); }
        }

        public bool IsSurfaceVisible
        {
            get { return (bool)GetValue(IsSurfaceVisibleProperty); }
            set { SetValue(IsSurfaceVisibleProperty, value); }
        }

        public bool IsRotationManipulatorVisible
        {
            get { return (bool)GetValue(IsRotationManipulatorVisibleProperty); }
            set { SetValue(IsRotationManipulatorVisibleProperty, value); }
        }

        public bool IsResizingManipulatorVisible
        {
            get { return (bool)GetValue(IsResizingManipulatorVisibleProperty); }
            set { SetValue(IsResizingManipulatorVisibleProperty, value); }
        }

        public bool IsZResizingEnabled
        {
            get { return (bool)GetValue(IsZResizingEnabledProperty); }
            set { SetValue(IsZResizingEnabledProperty, value); }
        }

        public bool IsZRotationEnabled
        {
            get { return (bool)GetValue(IsZRotationEnabledProperty); }
            set { SetValue(IsZRotationEnabledProperty, value); }
        }

        /// <summary>
        /// Hides the base Camera so that only this class can swap cameras. The rotation and
        /// resizing viewports bind to "Camera" on this control, so a new camera reaches them as
        /// well.
        /// </summary>
        public new Camera Camera
        {
            get { return base.Camera; }
            private set { base.Camera = value; }
        }

        /// <summary>
        /// The projected scene origin in this control's coordinates, as worked out by
        /// CalculateManipulationCenter. It is refreshed at the start and end of each manipulation.
        /// </summary>
        public Point ManipulatorCenter { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The order of the steps matters. The resizing viewport binds to GeometryVisual's
        /// Viewport, so GeometryVisual must exist first. Each manipulator light needs its viewport
        /// to exist, and InitializeManipulators needs both manipulator viewports. Content is
        /// assigned before any line visual exists.
        /// </summary>
        public GeometryViewport3D(GeometryVisual3D visual)
        {
            Content = visual;
            InitializeInvisibleLineVisual();
            InitializeGeometryVisual();
            InitializeVisibleLineVisual();
            InitializeGeometryLight();
            InitializeCamera();
            InitializeRotationVisual();
            InitializeResizingVisual();
            InitializeManipulators();
            InitializeRotationLight();
            InitializeResizingLight();
        }

        #endregion

        #region Private Properties

        private Visual3DCollection Children
        {
            get { return base.Children; }
        }

        private Viewport3DVisual GeometryVisual { get; set; }

        private DrawingVisual VisibleLineVisual { get; set; }

        private DrawingVisual InvisibleLineVisual { get; set; }

        private Viewport3DVisual RotationVisual { get; set; }

        private Viewport3DVisual ResizingVisual { get; set; }

        #endregion

        #region Private Fields

        private readonly RotationManipulators _rotation = new RotationManipulators();
        private readonly ResizingManipulators _resizing = new ResizingManipulators();
        /// <summary>
        /// Set for the whole of a rotation or resize, so that OnVisualBoundsChanged leaves the
        /// layout alone while the user drags.
        /// </summary>
        private bool _isManipulating;
        /// <summary>
        /// Projected bounds captured when a manipulation starts. ApplyManipulationToViewport3D
        /// compares the final bounds against them to scale the control.
        /// </summary>
        private Rect _oldContentBounds;

        #endregion

        #region Events

        public event EventHandler ManipulationStarted;
        public event EventHandler ManipulationCompleted;
        /// <summary>
        /// Raised for every delta from either manipulator.
        /// </summary>
        public event EventHandler ManipulationDelta;

        #endregion

        #region Overriden Methods & Properties

        /// <summary>
        /// Fixed at five, matching the indices GetVisualChild serves. All five visuals must be
        /// created in the constructor before WPF walks the visual tree.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 5; }
        }

        /// <summary>
        /// Index order is drawing order, from back to front. Hidden dashed lines go behind the
        /// geometry and visible lines over it, and the two manipulator layers sit on top.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return InvisibleLineVisual;
            }
            if (index == 1)
            {
                return GeometryVisual;
            }
            if (index == 2)
            {
                return VisibleLineVisual;
            }
            if (index == 3)
            {
                return RotationVisual;
            }
            if (index == 4)
            {
                return ResizingVisual;
            }
            throw new IndexOutOfRangeException("index");
        }

        /// <summary>
        /// The content is refitted only while ClipToBounds is on, which OnManipulatorVisibleChanged
        /// allows only when no manipulator is shown. The refit also runs only when the arranged
        /// size differs from the current RenderSize, so an unchanged size skips it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (ClipToBounds && !Nearly.Equals(finalSize, RenderSize))
            {
                AdjustContentToFitViewport3D(finalSize);
                // Refreshes the content through the helper after the refit has changed the
                // viewport and transforms.
                Geometry3DHelper.ForceToUpdateIgnoringVisibility(Content);
            }
            return finalSize;
        }

        #endregion

        #region Private Methods

        private void InitializeInvisibleLineVisual()
        {
            InvisibleLineVisual = new DrawingVisual();
            AddVisualChild(InvisibleLineVisual);
        }

        /// <summary>
        /// Takes the Viewport3DVisual that the base Viewport3D hosts at child 0, then removes it
        /// and adds it back, so it is parented under this control's own child list that
        /// GetVisualChild indexes. Its viewport starts at the default 1000 by 1000 and is later
        /// scaled by AdjustContentToFitViewport3D.
        /// </summary>
        private void InitializeGeometryVisual()
        {
            Width = DefaultViewport3DSize.Width;
            Height = DefaultViewport3DSize.Height;
            GeometryVisual = (Viewport3DVisual)base.GetVisualChild(0);
            if (GeometryVisual == null)
            {
                throw new NullReferenceException("GeometryVisual");
            }
            RemoveVisualChild(GeometryVisual);
            AddVisualChild(GeometryVisual);
            GeometryVisual.Viewport = new Rect(DefaultViewportSize);
        }

        private void InitializeVisibleLineVisual()
        {
            VisibleLineVisual = new DrawingVisual();
            AddVisualChild(VisibleLineVisual);
        }

        private void InitializeRotationVisual()
        {
            // Given a fixed 500 by 500 viewport whose center AdjustRotationManipulatorToCenter
            // moves onto the projected origin.
            RotationVisual = new Viewport3DVisual { Viewport = new Rect(DefaultRotationViewportSize) };
            var binding = new Binding("Camera") { Source = this };
            BindingOperations.SetBinding(RotationVisual, Viewport3DVisual.CameraProperty, binding);
            AddVisualChild(RotationVisual);
        }

        private void InitializeResizingVisual()
        {
            ResizingVisual = new Viewport3DVisual();
            var cameraBinding = new Binding("Camera") { Source = this };
            BindingOperations.SetBinding(ResizingVisual, Viewport3DVisual.CameraProperty, cameraBinding);
            // Sharing GeometryVisual's viewport keeps the resizing handles at the same projection
            // scale as the geometry they frame.
            var viewportBinding = new Binding("Viewport") { Source = GeometryVisual };
            BindingOperations.SetBinding(ResizingVisual, Viewport3DVisual.ViewportProperty, viewportBinding);
            AddVisualChild(ResizingVisual);
        }

        private void InitializeCamera()
        {
            if (IsOrthogonal)
            {
                // The orthographic camera gets the default view width of 12 world units. Both
                // camera kinds then get the same default position and look direction.
                Camera = new OrthographicCamera { Width = DefaultCameraViewWidth };
            }
            else
            {
                Camera = new PerspectiveCamera();
            }
            ((ProjectionCamera)Camera).Position = DefaultCameraPosition;
            ((ProjectionCamera)Camera).LookDirection = DefaultLookDirection;
        }

        private void InitializeGeometryLight()
        {
            // Added through the base Children, so these lights light the content scene in
            // GeometryVisual and not the manipulator viewports.
            Children.Add(new ModelVisual3D
            {
                Content = new Model3DGroup
                {
                    Children = new Model3DCollection
                    {
                        new DirectionalLight { Direction = DefaultLightDirection, Color = DefaultLightColor },
                        new SpotLight
                        {
                            Color = DefaultLightColor,
                            Position = DefaultLightPosition,
                            Direction = DefaultLightDirection
                        }
                    }
                }
            });
        }

        private void InitializeRotationLight()
        {
            // The manipulator viewports get a dim gray directional light plus ambient light, apart
            // from the white lighting on the geometry.
            RotationVisual.Children.Add(new ModelVisual3D
            {
                Content = new Model3DGroup
                {
                    Children = new Model3DCollection
                    {
                        new DirectionalLight { Direction = DefaultLightDirection, Color = DefaultLightGrayColor },
                        new AmbientLight()
                    }
                }
            });
        }

        private void InitializeResizingLight()
        {
            ResizingVisual.Children.Add(new ModelVisual3D
            {
                Content = new Model3DGroup
                {
                    Children = new Model3DCollection
                    {
                        new DirectionalLight { Direction = DefaultLightDirection, Color = DefaultLightGrayColor },
                        new AmbientLight()
                    }
                }
            });
        }

        /// <summary>
        /// Redraws both line layers from the content's current projected lines. The null guard
        /// matters because the content's LinesUpdated handler is attached in the constructor before
        /// either line visual is created.
        /// </summary>
        private void UpdateProjectionLines()
        {
            if (Content == null || InvisibleLineVisual == null || VisibleLineVisual == null)
            {
                return;
            }
            var pen = new Pen(Content.LineBrush, Content.LineThickness)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            // The dashed pen uses a clone of the line brush. The 0.3 opacity set below then dims
            // only the hidden lines and leaves the content's brush unchanged.
            var brush = Content.LineBrush.Clone();
            var dashedPen = new Pen(brush, Content.LineThickness)
            {
                DashStyle = DashStyles.Dash,
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            brush.Opacity = 0.3;
            // Each RenderOpen replaces the earlier drawing of that visual, so lines that have gone
            // away do not linger.
            using (var dc = InvisibleLineVisual.RenderOpen())
            {
                foreach (var line in Content.Lines.Where(x => !x.IsVisible))
                {
                    dc.DrawLine(dashedPen, line.Start, line.End);
                }
                dc.Close();
            }
            using (var dc = VisibleLineVisual.RenderOpen())
            {
                foreach (var line in Content.Lines.Where(x => x.IsVisible))
                {
                    dc.DrawLine(pen, line.Start, line.End);
                }
                dc.Close();
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps a visual that is assigned again from being
        /// subscribed twice.
        /// </summary>
        private void UpdateContent(GeometryVisual3D oldVisual, GeometryVisual3D newVisual)
        {
            if (oldVisual != null)
            {
                oldVisual.BoundsChanged -= OnVisualBoundsChanged;
                oldVisual.LinesUpdated -= OnVisualOnLinesUpdated;
                if (Children.Contains(oldVisual))
                {
                    Children.Remove(oldVisual);
                }
            }
            if (newVisual != null)
            {
                newVisual.BoundsChanged -= OnVisualBoundsChanged;
                newVisual.BoundsChanged += OnVisualBoundsChanged;
                newVisual.LinesUpdated -= OnVisualOnLinesUpdated;
                newVisual.LinesUpdated += OnVisualOnLinesUpdated;
                // Two-way bindings let the line and surface flags be set through either this
                // control or the visual and stay in step.
                SetBinding(IsLineVisibleProperty, new Binding
                {
                    Source = newVisual,
                    Path = new PropertyPath("IsLineVisible"),
                    Mode = BindingMode.TwoWay
                });
                SetBinding(IsSurfaceVisibleProperty, new Binding
                {
                    Source = newVisual,
                    Path = new PropertyPath("IsSurfaceVisible"),
                    Mode = BindingMode.TwoWay
                });
                if (!Children.Contains(newVisual))
                {
                    Children.Add(newVisual);
                }
            }
        }

        /// <summary>
        /// Adds or removes each manipulator to match its visibility flag. The Contains checks make
        /// repeated calls harmless, so a flag that does not change causes no double subscription.
        /// Adding the resizing manipulator needs a non-null Content, because the code reads and
        /// writes its properties.
        /// </summary>
        private void InitializeManipulators()
        {
            if (IsRotationManipulatorVisible)
            {
                if (!RotationVisual.Children.Contains(_rotation))
                {
                    // The target is bound only when the manipulator is added, so a later change of
                    // Content does not retarget it until the manipulator is hidden and shown
                    // again.
                    _rotation.Target = Content;
                    _rotation.ManipulationStarted += OnRotationStarted;
                    _rotation.ManipulationCompleted += OnRotationCompleted;
                    _rotation.ManipulationDelta += OnManipulationDelta;
                    RotationVisual.Children.Add(_rotation);
                    AdjustRotationManipulatorToCenter();
                }
            }
            else
            {
                if (RotationVisual.Children.Contains(_rotation))
                {
                    _rotation.Target = null;
                    _rotation.ManipulationStarted -= OnRotationStarted;
                    _rotation.ManipulationCompleted -= OnRotationCompleted;
                    _rotation.ManipulationDelta -= OnManipulationDelta;
                    RotationVisual.Children.Remove(_rotation);
                }
            }
            if (IsResizingManipulatorVisible)
            {
                if (!ResizingVisual.Children.Contains(_resizing))
                {
                    _resizing.Target = Content;
                    _resizing.IsZVisibile = IsZResizingEnabled;
                    _resizing.SizeChanged += OnResizingSizeChanged;
                    _resizing.ManipulationStarted += OnResizingStarted;
                    _resizing.ManipulationCompleted += OnResizingCompleted;
                    _resizing.ManipulationDelta += OnManipulationDelta;
                    ResizingVisual.Children.Add(_resizing);
                    // Line visibility sensitivity on the content is turned off while the resizing
                    // handles are shown and set back to true when they are removed.
                    Content.IsLineVisibilitySensitive = false;
                    AdjustResizingManipulatorSize();
                    KeepResizingManipulatorSpecifiedThickness();
                }
            }
            else
            {
                if (ResizingVisual.Children.Contains(_resizing))
                {
                    _resizing.Target = null;
                    _resizing.SizeChanged -= OnResizingSizeChanged;
                    _resizing.ManipulationStarted -= OnResizingStarted;
                    _resizing.ManipulationCompleted -= OnResizingCompleted;
                    _resizing.ManipulationDelta -= OnManipulationDelta;
                    ResizingVisual.Children.Remove(_resizing);
                    Content.IsLineVisibilitySensitive = true;
                }
            }
        }

        /// <summary>
        /// Scales the control and the geometry viewport together so the projected geometry fills
        /// the requested size with half a line thickness of margin. Then it moves the geometry's
        /// top-left corner to that margin. For example, with a 300 by 300 request, a line thickness
        /// of 2 and bounds 149 by 74, ratioX is 298/149 = 2 and ratioY is about 4.03, so the ratio
        /// is 2. Width stays 300, Height becomes 150, and a 1000-wide viewport grows to 2000.
        /// </summary>
        private void AdjustContentToFitViewport3D(Size desiredSize)
        {
            if (Content != null && GeometryVisual != null && Content.GeometryBuilder != null)
            {
                var viewport = GeometryVisual.Viewport;
                var geometryRect = Content.GeometryBuilder.CalculateBounds();
                // Empty or zero-size bounds cannot give a ratio, so that case only translates,
                // using Content.Bounds.
                if (geometryRect != Rect.Empty && geometryRect != new Rect())
                {
                    var ratioX = (desiredSize.Width - Content.LineThickness) / geometryRect.Width;
                    var ratioY = (desiredSize.Height - Content.LineThickness) / geometryRect.Height;
                    var ratio = ratioX < ratioY ? ratioX : ratioY;
                    var width = geometryRect.Width * ratio + Content.LineThickness;
                    var height = geometryRect.Height * ratio + Content.LineThickness;
                    if (!Nearly.Equals(width, desiredSize.Width))
                    {
                        Width = width;
                    }
                    if (!Nearly.Equals(height, desiredSize.Height))
                    {
                        Height = height;
                    }
                    var viewportWidth = viewport.Width * ratio;
                    var viewportHeight = viewport.Height * ratio;
                    if (viewportWidth < MinViewportSize.Width)
                    {
                        viewportWidth = MinViewportSize.Width;
                    }
                    if (viewportHeight < MinViewportSize.Height)
                    {
                        viewportHeight = MinViewportSize.Width;
                    }
                    viewport = new Rect(0, 0, viewportWidth, viewportHeight);
                    if (!Nearly.Equals(viewport, GeometryVisual.Viewport))
                    {
                        GeometryVisual.Viewport = viewport;
                        // Scaling the viewport rescales the projection, so the bounds are measured
                        // again before the offset is taken from them.
                        geometryRect = Content.GeometryBuilder.CalculateBounds();
                    }
                    // A translate of half the line thickness minus the left edge puts the leftmost
                    // stroke flush with the control's edge. For bounds that start at x = 40 with a
                    // thickness of 2, offsetX is 1 - 40 = -39.
                    var offsetX = Content.LineThickness / 2 - geometryRect.Left;
                    var offsetY = Content.LineThickness / 2 - geometryRect.Top;
                    ApplyTransformToVisuals(offsetX, offsetY);
                }
                else
                {
                    var offsetX = Content.LineThickness / 2 - Content.Bounds.Left;
                    var offsetY = Content.LineThickness / 2 - Content.Bounds.Top;
                    ApplyTransformToVisuals(offsetX, offsetY);
                }
            }
        }

        /// <summary>
        /// One shared translate keeps the geometry, the resizing handles and both line layers lined
        /// up. The rotation layer is left out because it is placed on the projected origin
        /// separately.
        /// </summary>
        private void ApplyTransformToVisuals(double offsetX, double offsetY)
        {
            var transform = new TranslateTransform(offsetX, offsetY);
            GeometryVisual.Transform = transform;
            ResizingVisual.Transform = transform;
            InvisibleLineVisual.Transform = transform;
            VisibleLineVisual.Transform = transform;
        }

        /// <summary>
        /// Moves the rotation viewport so its center lands on the projected origin. With the 500 by
        /// 500 viewport, whose center is (250, 250), and an origin projected to (160, 90), the
        /// translate is (-90, -160).
        /// </summary>
        private void AdjustRotationManipulatorToCenter()
        {
            var packedCenter = CalculateManipulationCenter();
            var fitCenter = Geometry2D.Center(RotationVisual.Viewport);
            var x = packedCenter.X - fitCenter.X;
            var y = packedCenter.Y - fitCenter.Y;
            RotationVisual.Transform = new TranslateTransform(x, y);
        }

        private void AdjustResizingManipulatorSize()
        {
            if (Content != null && ResizingVisual.Children.Contains(_resizing))
            {
                // Matches the handles to the content's current geometry size. This only happens
                // while the resizing manipulator is attached.
                _resizing.Size = Content.GeometrySize;
            }
        }

        // make sure the ResizingVisual(Manipulator) is always with thickness 0.015(inner) 0.07(sphere center)
        private void KeepResizingManipulatorSpecifiedThickness()
        {
            // The ratio compares the shared viewport width with the default 1000. A 2000-wide
            // viewport gives a ratio of 2, so the thickness becomes 0.0075 and the radius 0.035,
            // and the projected handles keep the size they have at the default scale.
            var ratio = ResizingVisual.Viewport.Width / DefaultViewportSize.Width;
            _resizing.Thickness = DefaultResizingThickness / ratio;
            _resizing.Radius = DefaultResizingRadius / ratio;
        }

        /// <summary>
        /// Scales the control by how much the content's bounds changed across a manipulation,
        /// leaving the line thickness outside the scaling. With an old width of 100, a new width of
        /// 150 and a control 302 wide with thickness 2, the new width is 300 × 1.5 + 2 = 452. It
        /// returns false when both ratios are nearly 1, so the caller skips the refit.
        /// </summary>
        private bool ApplyManipulationToViewport3D()
        {
            var ratioX = Content.Bounds.Width / _oldContentBounds.Width;
            var ratioY = Content.Bounds.Height / _oldContentBounds.Height;
            if (Nearly.Equals(ratioX, 1) && Nearly.Equals(ratioY, 1))
            {
                return false;
            }
            Width = (Width - Content.LineThickness) * ratioX + Content.LineThickness;
            Height = (Height - Content.LineThickness) * ratioY + Content.LineThickness;
            return true;
        }

        /// <summary>
        /// Projects the scene origin to 2D and then applies GeometryVisual's fitting translate, so
        /// the point is in this control's coordinates and not the geometry viewport's.
        /// </summary>
        private Point CalculateManipulationCenter()
        {
            var center = Content.VisualToScreen(default(Point3D));
            var clipTransform = GeometryVisual.Transform;
            if (clipTransform != null)
            {
                center = clipTransform.Transform(center);
            }
            return center;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Refits the control, resizes the handles and recenters the rotation layer whenever the
        /// content's bounds change, but not while a drag is running. During a drag the refit is
        /// left to OnManipulationCompleted.
        /// </summary>
        private void OnVisualBoundsChanged(object sender, ValueChangeEventArgs<Rect> e)
        {
            if (!_isManipulating)
            {
                AdjustContentToFitViewport3D(new Size(Width, Height));
                AdjustResizingManipulatorSize();
                AdjustRotationManipulatorToCenter();
            }
        }

        private void OnVisualOnLinesUpdated(IEnumerable<Line3DProjection> lines)
        {
            UpdateProjectionLines();
        }

        private void OnContentChanged(DependencyPropertyChangedEventArgs args)
        {
            UpdateContent(args.OldValue as GeometryVisual3D, args.NewValue as GeometryVisual3D);
        }

        private void OnIsOrthogonalChanged()
        {
            InitializeCamera();
        }

        private void OnManipulatorVisibleChanged()
        {
            InitializeManipulators();
            if (IsResizingManipulatorVisible || IsRotationManipulatorVisible)
            {
                ClipToBounds = false;
            }
            else
            {
                ClipToBounds = true;
            }
        }

        /// <summary>
        /// Resizing flows from the manipulator into the content. The content's BoundsChanged then
        /// comes back to OnVisualBoundsChanged, which does nothing until the drag ends.
        /// </summary>
        private void OnResizingSizeChanged(object sender, ValueChangeEventArgs<Size3D> e)
        {
            Content.GeometrySize = e.NewValue;
        }

        private void OnRotationStarted(object sender, EventArgs e)
        {
            OnManipulationStarted();
        }

        private void OnRotationCompleted(object sender, EventArgs e)
        {
            OnManipulationCompleted();
        }

        private void OnResizingStarted(object sender, EventArgs e)
        {
            OnManipulationStarted();
        }

        /// <summary>
        /// Refreshes the content through the helper before the shared completion step measures its
        /// bounds.
        /// </summary>
        private void OnResizingCompleted(object sender, EventArgs e)
        {
            Geometry3DHelper.ForceToUpdateWithVisibility(Content);
            OnManipulationCompleted();
        }

        /// <summary>
        /// The manipulating flag is set before anything else so bound changes are ignored from here
        /// on. The old bounds are captured before the manipulator can change the geometry.
        /// </summary>
        private void OnManipulationStarted()
        {
            _isManipulating = true;
            _oldContentBounds = Content.GeometryBuilder.CalculateBounds();
            ManipulatorCenter = CalculateManipulationCenter();
            ManipulationStarted?.Invoke(this, EventArgs.Empty);
            Content.IsLiveRendering = true;
        }

        /// <summary>
        /// The flag is cleared first, then the control is rescaled and refitted once, and only then
        /// is the manipulator recentered. After the event fires, live rendering is turned off and
        /// the lines are redrawn from the final projection.
        /// </summary>
        private void OnManipulationCompleted()
        {
            _isManipulating = false;
            if (ApplyManipulationToViewport3D())
            {
                AdjustContentToFitViewport3D(new Size(Width, Height));
            }
            AdjustRotationManipulatorToCenter();
            ManipulatorCenter = CalculateManipulationCenter();
            ManipulationCompleted?.Invoke(this, EventArgs.Empty);
            Content.IsLiveRendering = false;
            UpdateProjectionLines();
        }

        private void OnManipulationDelta(object sender, EventArgs e)
        {
            // Live rendering is set again on every delta as well as at the start, and is cleared
            // only on completion.
            Content.IsLiveRendering = true;
            ManipulationDelta?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Static Members

        public static Vector3D DefaultLightDirection { get; } = new Vector3D(-3, -2, -1);
        public static Color DefaultLightColor { get; } = Colors.White;
        public static Color DefaultLightGrayColor { get; } = Color.FromRgb(100, 100, 100);
        public static double DefaultCameraViewWidth { get; } = 12;

        /// <summary>
        /// The light sits at the same point as the camera, so the spot light shines from the
        /// viewer's position.
        /// </summary>
        public static Point3D DefaultCameraPosition { get; } = new Point3D(30, 20, 50);

        public static Point3D DefaultLightPosition { get; } = new Point3D(30, 20, 50);
        public static Vector3D DefaultLookDirection { get; } = new Vector3D(-3, -2, -5);

        /// <summary>
        /// These values are scaled by KeepResizingManipulatorSpecifiedThickness against the
        /// 1000-wide default viewport.
        /// </summary>
        public const double DefaultResizingThickness = 0.015;
        public const double DefaultResizingRadius = 0.07;

        /// <summary>
        /// The controls take this initial Width and Height, and AdjustContentToFitViewport3D later
        /// changes them.
        /// </summary>
        public readonly Size DefaultViewport3DSize = new Size(300, 300);
        public readonly Size DefaultViewportSize = new Size(1000, 1000);
        /// <summary>
        /// The lower limit for the scaled geometry viewport in AdjustContentToFitViewport3D.
        /// </summary>
        public readonly Size MinViewportSize = new Size(1, 1);
        public readonly Size DefaultRotationViewportSize = new Size(500, 500);


        #endregion
    }
}
