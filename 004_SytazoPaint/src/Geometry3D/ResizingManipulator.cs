/*
 * Implements a drag handle that changes a length along one axis, drawn as a cylinder capped by a
 * sphere and rotated from +Y onto Axis. On drag start it records the starting length, the pointer
 * position and the handle's length on screen in pixels. Each drag delta projects the total pointer
 * movement since the start onto that screen direction and scales the starting length by it. Every
 * Length change rebuilds the model and raises LengthChanged with the old and new values.
 */
namespace Sytazo.Paint.Geometry3D 
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using Sytazo.Windows.Input;
	using Point3D = System.Windows.Media.Media3D.Point3D;

	public class ResizingManipulator : Manipulator
	{
		#region Stored private variables.

		/// <summary>
		/// _previousLength, _previousPoint and _previousDistance are set only at drag start and are
		/// not updated during the drag, so each delta is measured against the start rather than
		/// against the last event.
		/// </summary>
		private double _previousLength;
		private double _previousDistance;
		private Point? _startPoint;
		private Point? _endPoint;
		private Point _previousPoint;

		#endregion

		#region Events

		public event EventHandler<ValueChangeEventArgs<double>> LengthChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the minimum scaling factor.
		/// </summary>
		public double MinRatio { get; set; } = 0.02;

		/// <summary>
		/// Gets or sets the minimum pixel length. Once the length scaled below this value, ignores.
		/// </summary>
		public double MinPixelLength { get; set; } = 15;

		#endregion

		#region Constructors

		public ResizingManipulator()
		{
		}

		#endregion

		#region Methods

		protected override void OnDragStarted(DeviceDragEventArgs e)
		{
			base.OnDragStarted(e);

			// The base call comes first so that ParentViewport is set before GetPosition and
			// Project use it here.
			_previousLength = Length;
			_previousPoint = e.GetPosition(ParentViewport);

			var visualToRoot = Visual3DModel.Transform.Value;

			var position = Position;
			var relativePosition = new Point3D(position.X, position.Y + Length, position.Z);

			// For the Y axis the screen end point is taken at half the length instead of the full
			// length.
			if (Axis == new Vector3D(0, 1, 0))
			{
				relativePosition = new Point3D(position.X, position.Y + Length / 2, position.Z);
			}

			_startPoint = Project(visualToRoot.Transform(position));
			_endPoint = Project(visualToRoot.Transform(relativePosition));

			// If a projection fails, that point stays null, and OnDragDelta then ignores the whole
			// drag.
			if (_startPoint.HasValue && _endPoint.HasValue)
			{
				_previousDistance = (_endPoint.Value - _startPoint.Value).Length;
			}
		}

		protected override void OnDragDelta(DeviceDragEventArgs e)
		{
			if (PointerInput.IsDeviceCaptured(this) && _startPoint != null && _endPoint != null)
			{
				var point = e.GetPosition(ParentViewport);
				var l = (point - _previousPoint).Length;

				// get required components.
				var axisVector = _endPoint.Value - _startPoint.Value;
				var actualVector = point - _previousPoint;

				// normalize.
				axisVector.Normalize();
				actualVector.Normalize();

				// calculate actual delta.
				var delta = (axisVector * actualVector) * l;
				var scale = 1.0 + delta / _previousDistance;

				// A zero movement normalizes to NaN, so the length is left unchanged. Clamping at
				// MinRatio keeps a drag past the start from making the length negative while
				// MinRatio is positive.
				if (double.IsNaN(scale)) return;
				if (scale < MinRatio) scale = MinRatio;

				var newLength = scale * _previousLength;

				var p1 = Project(Position);
				var p2 = Project(Position + new Vector3D(0, newLength, 0));

				// The new length is applied only if its projected span along local Y from Position
				// exceeds MinPixelLength; otherwise the handle keeps its last length.
				if (p1.HasValue && p2.HasValue && (p1.Value - p2.Value).Length > MinPixelLength)
					Length = newLength;

				base.OnDragDelta(e);
			}
		}

		/// <summary>
		/// Updates the visual3D model.
		/// </summary>
		protected override void UpdateVisual3DModel()
		{
			var cylinder = new CylinderBuilder(this, Thickness, Length).ToSurface();
			var sphere = Model3DBuilder.BuildSphere(new Point3D(0, Length / 2, 0), Radius);
			var hitSphere = Model3DBuilder.BuildSphere(new Point3D(0, Length / 2, 0), 2 * Radius);

			cylinder.Material = new DiffuseMaterial(Brush);
			cylinder.BackMaterial = null;

			sphere.Material = new DiffuseMaterial(Brush);
			sphere.BackMaterial = null;

			// This transparent sphere, twice the radius of the tip, enlarges the pickable area
			// without being seen.
			hitSphere.Material = new DiffuseMaterial(Brushes.Transparent);
			hitSphere.BackMaterial = null;

			var modelGroup = new Model3DGroup
			{
				Children = new Model3DCollection
				{
					cylinder, sphere, hitSphere
				}
			};

			// The rotation axis and angle turn +Y onto Axis. The translation is listed first, so
			// the shifted geometry is rotated about the handle's origin.
			var cross = Vector3D.CrossProduct(new Vector3D(0, 1, 0), Axis);
			var angle = Vector3D.AngleBetween(new Vector3D(0, 1, 0), Axis);

			modelGroup.Transform = new Transform3DGroup
			{
				Children = new Transform3DCollection
				{
					new TranslateTransform3D(new Vector3D(0, Length / 2, 0)),
					new RotateTransform3D(new AxisAngleRotation3D(cross, angle))
				}
			};

			Visual3DModel = modelGroup;
		}

		#endregion

		#region Event Handling.

		/// <summary>
		/// Rebuilds the geometry before raising LengthChanged, so listeners already see the new
		/// shape.
		/// </summary>
		private static void OnLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs arg)
		{
			var manipulator = obj as ResizingManipulator;

			if (manipulator != null)
			{
				manipulator.UpdateVisual3DModel();
				manipulator.LengthChanged?.Invoke(manipulator, new ValueChangeEventArgs<double>((double) arg.OldValue, (double) arg.NewValue));
			}
		}

		#endregion

		#region Dependency properties.

		public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius",
			typeof(double), typeof(ResizingManipulator),
			new PropertyMetadata(0.07,
				delegate (DependencyObject o, DependencyPropertyChangedEventArgs args) { ((ResizingManipulator) o).UpdateVisual3DModel(); }));

		public double Radius
		{
			get { return (double) GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness",
			typeof(double), typeof(ResizingManipulator),
			new PropertyMetadata(0.015,
				delegate (DependencyObject o, DependencyPropertyChangedEventArgs args) { ((ResizingManipulator) o).UpdateVisual3DModel(); }));

		public double Thickness
		{
			get { return (double) GetValue(ThicknessProperty); }
			set { SetValue(ThicknessProperty, value); }
		}

		/// <summary>
		/// Length dependency property.
		/// </summary>
		public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length",
			typeof(double), typeof(ResizingManipulator),
			new PropertyMetadata(2.0, OnLengthChanged));

		public double Length
		{
			get { return (double) GetValue(LengthProperty); }
			set { SetValue(LengthProperty, value); }
		}
		#endregion
	}
}
