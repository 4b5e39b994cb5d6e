namespace Sytazo.Paint.Geometry3D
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

		public event EventHandler ManipulationStarted;
		public event EventHandler ManipulationCompleted;
		public event EventHandler ManipulationDelta;

		#endregion

		#region Properties

		protected Vector3D HitPlaneNormal { get; set; }
		protected Viewport3D ParentViewport { get; set; }
		protected ProjectionCamera Camera { get; set; }

		#endregion

		#region Constructors

		protected Manipulator()
		{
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
			ParentViewport = this.GetViewport3D();
			Camera = ParentViewport?.Camera as ProjectionCamera;

			if (Camera != null)
				HitPlaneNormal = Camera.LookDirection;

			OnManipulationStarted();
		}

		protected virtual void OnDragDelta(DeviceDragEventArgs e)
		{
			OnManipulationDelta();
		}

		protected virtual void OnDragCompleted(DeviceDragEventArgs e)
		{
			OnManipulationCompleted();
		}

		protected void OnManipulationStarted()
		{
			ManipulationStarted?.Invoke(this, EventArgs.Empty);
		}

		protected void OnManipulationCompleted()
		{
			ManipulationCompleted?.Invoke(this, EventArgs.Empty);
		}

		protected void OnManipulationDelta()
		{
			ManipulationDelta?.Invoke(this, EventArgs.Empty);
		}

		protected Point? Project(Point3D point)
		{
			return TransformToAncestor(ParentViewport)?.Transform(point);
		}

		protected Point3D ToLocal(Point3D worldPoint)
		{
			var inverseWorldMatrix = this.GetWorldTransform();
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
			var localToWord = new MatrixTransform3D(this.GetWorldTransform());

			return localToWord.Transform(localVector);
		}

		protected virtual Point3D? GetHitPlanePoint(Point point, Point3D hitPlaneOrigin, Vector3D hitPlaneNormal)
		{
			var viewport = ParentViewport;

			if (viewport == null) return null;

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
			Transform = new TranslateTransform3D(Position.X, Position.Y, Position.Z);
		}

		private void OnBrushChanged()
		{
			UpdateVisual3DModel();
		}

		#endregion

		#region Dependency properties.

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

		protected abstract void UpdateVisual3DModel();

		#endregion
	}
}
