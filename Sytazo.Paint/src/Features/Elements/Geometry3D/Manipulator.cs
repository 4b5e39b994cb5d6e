/*
 * Base class for an interactive 3D handle. Pointer drag start, delta and completion are routed to
 * virtual OnDrag methods, which raise the class's own Manipulation events. Drag start also looks
 * up the hosting Viewport3D and camera, which the projection and unprojection helpers need
 * afterward. Changes to Axis or Brush ask the derived class to rebuild its geometry, and Position
 * sets the element's Transform to a translation.
 */
namespace Sytazo.Paint.Features.Elements.Geometry3D
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using Sytazo.Windows;
	using Sytazo.Windows.Input;
	using Point3D = System.Windows.Media.Media3D.Point3D;

	public abstract class Manipulator : UIElement3D, IManipulator
	{
		#region Events

		/// <summary>
		/// These hide the UIElement3D events of the same names, so a subscriber holding a
		/// base-typed reference gets the inherited events instead.
		/// </summary>
		public new event EventHandler<Manipulation3DEventArgs> ManipulationStarted;
		public new event EventHandler<Manipulation3DEventArgs> ManipulationCompleted;
		public new event EventHandler<Manipulation3DEventArgs> ManipulationDelta;

		#endregion

		#region Properties

		/// <summary>
		/// Set at drag start to the camera's look direction, giving a hit plane that faces the
		/// viewer.
		/// </summary>
		protected Vector3D HitPlaneNormal { get; set; }
		protected Viewport3D ParentViewport { get; set; }
		protected ProjectionCamera Camera { get; set; }

		#endregion

		#region Constructors

		protected Manipulator()
		{
			// Setting Brush triggers OnBrushChanged, so the derived UpdateVisual3DModel already
			// runs during construction.
			Brush = Brushes.LightSkyBlue;

			// drag events.
			PointerInput.AddPointerDragStartedHandler(this, DragStarted);
			PointerInput.AddPointerDragDeltaHandler(this, DragDelta);
			PointerInput.AddPointerDragCompletedHandler(this, DragCompleted);
		}

		#endregion

		#region Methods

		protected virtual void OnDragStarted(DeviceDragEventArgs e)
		{
			// ParentViewport and Camera are refreshed at each drag start and are null before the
			// first drag, so helpers that depend on them need a drag to have started.
			ParentViewport = Visual3DHelper.GetViewport3D(this);
			Camera = ParentViewport?.Camera as ProjectionCamera;

			// Without a projection camera, HitPlaneNormal keeps its previous value.
			if (Camera != null)
				HitPlaneNormal = Camera.LookDirection;

			OnManipulationStarted(new Manipulation3DEventArgs());
		}

		protected virtual void OnDragDelta(DeviceDragEventArgs e)
		{
			OnManipulationDelta(new Manipulation3DEventArgs());
		}

		protected virtual void OnDragCompleted(DeviceDragEventArgs e)
		{
			OnManipulationCompleted(new Manipulation3DEventArgs());
		}

		protected void OnManipulationStarted(Manipulation3DEventArgs e)
		{
			ManipulationStarted?.Invoke(this, e);
		}

		protected void OnManipulationCompleted(Manipulation3DEventArgs e)
		{
			ManipulationCompleted?.Invoke(this, e);
		}

		protected void OnManipulationDelta(Manipulation3DEventArgs e)
		{
			ManipulationDelta?.Invoke(this, e);
		}

		protected Point? Project(Point3D point)
		{
			// Returns null when no 2D transform to the viewport can be obtained.
			return TransformToAncestor(ParentViewport)?.Transform(point);
		}

		protected Point3D ToLocal(Point3D worldPoint)
		{
			// Matrix3D.Invert throws if the world matrix is not invertible, for example after a
			// zero scale.
			var inverseWorldMatrix = Visual3DHelper.GetWorldTransform(this);
			inverseWorldMatrix.Invert();

			var wordToLocal = new MatrixTransform3D(inverseWorldMatrix);

			return wordToLocal.Transform(worldPoint);
		}

		protected Point3D ToWorld(Point3D localPoint)
		{
			var localToWord = new MatrixTransform3D(Visual3DHelper.GetWorldTransform(this));

			return localToWord.Transform(localPoint);
		}

		protected Vector3D ToWorld(Vector3D localVector)
		{
			var localToWord = new MatrixTransform3D(Visual3DHelper.GetWorldTransform(this));

			// Transforming a vector ignores the translation part, so only rotation and scale
			// apply.
			return localToWord.Transform(localVector);
		}

		protected virtual Point3D? GetHitPlanePoint(Point point, Point3D hitPlaneOrigin, Vector3D hitPlaneNormal)
		{
			var viewport = ParentViewport;

			if (viewport == null) return null;

			// Intersects the ray through the screen point with the plane given by the origin and
			// normal.
			return Viewport3DHelper.UnProject(viewport, point, hitPlaneOrigin, hitPlaneNormal);
		}

		#endregion

		#region Event Handling

		private void DragStarted(object sender, DeviceDragEventArgs e)
		{
			OnDragStarted(e);
		}

		private void DragDelta(object sender, DeviceDragEventArgs e)
		{
			OnDragDelta(e);
		}

		private void DragCompleted(object sender, DeviceDragEventArgs e)
		{
			OnDragCompleted(e);
		}

		private void OnAxisChanged()
		{
			UpdateVisual3DModel();
		}

		private void OnPositionChanged()
		{
			// Replaces any Transform set elsewhere with a pure translation to Position.
			Transform = new TranslateTransform3D(Position.X, Position.Y, Position.Z);
		}

		private void OnBrushChanged()
		{
			UpdateVisual3DModel();
		}

		#endregion

		#region Dependency properties.

		/// <summary>
		/// These properties bind two-way by default, so bindings can write changed values back to
		/// their source.
		/// </summary>
		public static readonly DependencyProperty AxisProperty = DependencyProperty.Register("Axis",
			typeof(Vector3D), typeof(Manipulator),
			new FrameworkPropertyMetadata(new Vector3D(0, 1, 0),
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				delegate (DependencyObject o, DependencyPropertyChangedEventArgs args) { ((Manipulator) o).OnAxisChanged(); }));

		public Vector3D Axis
		{
			get { return (Vector3D) GetValue(AxisProperty); }
			set { SetValue(AxisProperty, value); }
		}

		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position",
			typeof(Point3D), typeof(Manipulator),
			new FrameworkPropertyMetadata(new Point3D(),
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(s, e) => ((Manipulator) s).OnPositionChanged()));

		public Point3D Position
		{
			get { return (Point3D) GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		/// <summary>
		/// TargetTransform has no change callback, so setting it alone does not alter the handle.
		/// </summary>
		public static readonly DependencyProperty TargetTransformProperty = DependencyProperty.Register("TargetTransform",
			typeof(Transform3D), typeof(Manipulator),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public Transform3D TargetTransform
		{
			get { return (Transform3D) GetValue(TargetTransformProperty); }
			set { SetValue(TargetTransformProperty, value); }
		}

		public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush",
			typeof(Brush), typeof(Manipulator),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(s, e) => ((Manipulator) s).OnBrushChanged()));

		public Brush Brush
		{
			get { return (Brush) GetValue(BrushProperty); }
			set { SetValue(BrushProperty, value); }
		}

		/// <summary>
		/// Derived classes build the whole Visual3DModel here. It is called on Axis and Brush
		/// changes, including once from the constructor through Brush.
		/// </summary>
		protected abstract void UpdateVisual3DModel();

		#endregion
	}
}
