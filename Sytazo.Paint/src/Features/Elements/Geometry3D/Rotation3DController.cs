/*
 * A Viewport3D that hosts a rotation manipulator and applies its drags to every Geometry3DElement
 * in the list it was given. On start, each element's own viewport begins manipulating, and its
 * visual offset is saved in the attached Offset property. Each rotate delta pivots the element's
 * geometry around this control's center, projected onto the z = 0 plane of that element's scene.
 * On completion, the saved and current offsets move the element's Location. Each handler raises
 * its own event only after all elements are processed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VerticesMap = System.Collections.Generic.Dictionary<System.Windows.Media.Media3D.Point3D, int>;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class Rotation3DController : Viewport3D, IManipulator
    {
        public event EventHandler<Manipulation3DEventArgs> ManipulationStarted;
        public event EventHandler<Manipulation3DEventArgs> ManipulationDelta;
        public event EventHandler<Manipulation3DEventArgs> ManipulationCompleted;

        /// <summary>
        /// The caller's list is kept by reference, so elements added or removed later take part in
        /// the next manipulation.
        /// </summary>
        private readonly IList<Geometry3DElement> _elements;
        
        private static void SetOffset(Geometry3DElement element, Vector value) => element.SetValue(OffsetProperty, value);

        private static Vector GetOffset(Geometry3DElement element) => (Vector)element.GetValue(OffsetProperty);

        /// <summary>
        /// Hides the base Camera so this type only sets it internally, in InitializeCamera.
        /// </summary>
        public new Camera Camera
        {
            get { return base.Camera; }
            private set { base.Camera = value; }
        }

        /// <summary>
        /// 操纵器的容器
        /// </summary>
        private readonly ModelVisual3D manipulatorContainer = new ModelVisual3D();

        /// <summary>
        /// 用于旋转的操控器
        /// </summary>
        private readonly RotationManipulators rotatorManipulator = new RotationManipulators();

        public readonly Size DefaultViewport3DSize = new Size(300, 300);

        public Rotation3DController(IList<Geometry3DElement> elements)
        {
            _elements = elements;
            // A null list throws ArgumentException.
            if (_elements == null)
                throw new ArgumentException(nameof(_elements));
            
            InitializeManipulators();
            InitializeCamera();
            InitializeGeometryLight();
        }

        private void InitializeManipulators()
        {
            // The manipulator targets the container, not the elements; the handlers below apply
            // each rotation to the element geometries themselves.
            this.rotatorManipulator.Target = this.manipulatorContainer;
            this.rotatorManipulator.ManipulationStarted += OnManipulationStarted;
            this.rotatorManipulator.ManipulationDelta += OnManipulationDelta;
            this.rotatorManipulator.ManipulationCompleted += OnManipulationCompleted;
            Children.Add(this.rotatorManipulator);
            return;
        }

        private void OnManipulationStarted(object sender, Manipulation3DEventArgs e)
        {
            foreach (var element in _elements)
            {
                // 为了获取变换过程中累积的变换值（即VisualOffset），变换开始前启动平移变换.
                element.Viewport3D.BeginManipulating();
                // Written here and read back in OnManipulationCompleted; each new start overwrites
                // it.
                SetOffset(element,element.Viewport3D.GetVisualOffset());
            }
            ManipulationStarted?.Invoke(this, e);
            return;
        }

        private void OnManipulationDelta(object sender, Manipulation3DEventArgs e)
        {
            foreach (var element in _elements)
            {
                // Only rotate deltas change geometry; other types still raise ManipulationDelta
                // with the elements untouched.
                if (e.Type == Manipulation3DType.Rotate)
                {
                    var center = this.AdornerCenterToElement(element);
                    var matrix = element.Geometry.Transform.Value;
                    // Moves the pivot to the origin, rotates, and moves it back, so the element
                    // spins about the projected center instead of its model origin; this
                    // Quaternion constructor takes e.Delta in degrees.
                    matrix.Translate(new Point3D(0.0, 0.0, 0.0) - center);
                    matrix.Rotate(new Quaternion(e.Axis, e.Delta));
                    matrix.Translate(center - new Point3D(0.0, 0.0, 0.0));
                    // Replacing the transform makes the rotations accumulate: the next delta reads
                    // this matrix.
                    element.Geometry.Transform = new MatrixTransform3D(matrix);
                }
            }
            ManipulationDelta?.Invoke(this, e);
            return;
        }

        private void OnManipulationCompleted(object sender, Manipulation3DEventArgs e)
        {
            foreach (var element in _elements)
            {
                element.Viewport3D.EndManipulating();
                Vector offset  = GetOffset(element);
                Vector offset2 = element.Viewport3D.GetVisualOffset();
                // Both offsets are mapped into element coordinates; pos - pos2 is how far the
                // visual offset moved during the drag, and it is added to Location.
                Point pos  =element.Viewport3D.TranslatePoint((Point)offset, element);
                Point pos2 = element.Viewport3D.TranslatePoint((Point)offset2, element);
                
                // The element's top-left corner rotated about its center by Rotation; with
                // Rotation 0 this is (0, 0), so only the viewport origin and the offset change
                // move Location.
                var elementCenter = new RotateTransform(element.Rotation, element.Width / 2, element.Height / 2)
                    .Transform(new Point());
                var center = element.Viewport3D.TranslatePoint(new Point(), element);
                element.Location += (center - elementCenter) + (pos - pos2);
            }
            ManipulationCompleted?.Invoke(this, e);
            return;
        }

        private Point3D AdornerCenterToElement(Geometry3DElement element)
        {
            // This control's center is mapped into the element's viewport and cast onto the plane
            // through the origin with normal +Z.
            var point = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            var viewportPoint = this.TranslatePoint(point, element.Viewport3D);
            var planePoint = Viewport3DHelper.UnProject(element.Viewport3D, viewportPoint, new Point3D(), new Vector3D(0.0, 0.0, 1.0));
            Point3D origPos = default(Point3D);
            // If the ray misses the plane, UnProject gives null and the pivot falls back to the
            // world origin.
            if (planePoint.HasValue)
            {
                origPos = planePoint.Value;
            }
            return origPos;
        }

        private void InitializeCamera()
        {
            // The orthographic camera is 12 units wide at (30, 20, 50); the look direction times
            // 10 is (-30, -20, -50), so it aims exactly at the world origin.
            this.Camera = new OrthographicCamera
            {
                Width = DefaultCameraViewWidth
            };
            ((ProjectionCamera)this.Camera).Position      = DefaultCameraPosition;
            ((ProjectionCamera)this.Camera).LookDirection = DefaultLookDirection;
            return;
        }

        private void InitializeGeometryLight()
        {
            // A gray directional light along (-3, -2, -1) plus a default AmbientLight; with no
            // light, diffuse materials in this viewport render black.
            this.Children.Add(new ModelVisual3D
            {
                Content = new Model3DGroup
                {
                    Children = new Model3DCollection
                    {
                        new DirectionalLight
                        {
                            Direction = DefaultLightDirection,
                            Color     = DefaultLightGrayColor
                        },
                        new AmbientLight()
                    }
                }
            });
            return;
        }

        /// <summary>
        /// Attached to each element to carry its visual offset from start to completion; the
        /// default is a zero vector.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty 
            = DependencyProperty.RegisterAttached(
                "Offset", typeof(Vector), typeof(Rotation3DController), 
                new PropertyMetadata(new Vector()));
        
        public static Vector3D DefaultLightDirection =>
            Rotation3DController.defaultLightDirection;

        public static Color DefaultLightColor => 
            Rotation3DController.defaultLightColor;

        public static Color DefaultLightGrayColor =>
            Rotation3DController.defaultLightGrayColor;

        public static double DefaultCameraViewWidth =>
            Rotation3DController.defaultCameraViewWidth;

        public static Point3D DefaultCameraPosition =>
            Rotation3DController.defaultCameraPosition;

        public static Point3D DefaultLightPosition =>
            Rotation3DController.defaultLightPosition;

        public static Vector3D DefaultLookDirection =>
            Rotation3DController.defaultLookDirection;

        /// <summary>
        /// Backing values returned by the public static accessors above, so defaults are changed
        /// here.
        /// </summary>
        private static readonly Vector3D defaultLightDirection =
            new Vector3D(-3.0, -2.0, -1.0);

        private static readonly Color defaultLightColor =
            Colors.White;

        private static readonly Color defaultLightGrayColor =
            Color.FromRgb(100, 100, 100);

        private static readonly double defaultCameraViewWidth = 12;

        private static readonly Point3D defaultCameraPosition =
            new Point3D(30.0, 20.0, 50.0);

        private static readonly Point3D defaultLightPosition =
            new Point3D(30.0, 20.0, 50.0);

        private static readonly Vector3D defaultLookDirection =
            new Vector3D(-3.0, -2.0, -5.0);

    }
}
