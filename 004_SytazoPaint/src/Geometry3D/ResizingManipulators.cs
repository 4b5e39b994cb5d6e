/*
 * Builds a set of three axis resize handles whose lengths are kept in step with a Size3D. The X
 * and Z handles show half the size on their axis and the Y handle shows the full height, and all
 * of them are shifted down by half the height. Dragging a handle changes its Length, and its
 * LengthChanged handler writes that back into Size. The Size callback then re-applies the lengths
 * and raises SizeChanged. The handle group follows the Target's Transform through a binding, and
 * the children's start, delta and completion events are relayed as this container's own.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using Sytazo.Mathematics;

namespace Sytazo.Paint.Geometry3D
{
	public class ResizingManipulators : Manipulators
	{
		/// <summary>
		/// _resizing is the single child that holds all three handles, so one Transform binding
		/// moves them together.
		/// </summary>
		private readonly ModelVisual3D _resizing;

		private readonly ResizingManipulator _resizingX;
		private readonly ResizingManipulator _resizingY;
		private readonly ResizingManipulator _resizingZ;

		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size",
			typeof(Size3D), typeof(ResizingManipulators),
			new PropertyMetadata(new Size3D(1, 1, 1), OnSizeChanged));

		public Size3D Size
		{
			get { return (Size3D) GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}

		/// <summary>
		/// Thickness and Radius have no callbacks here; changes reach the handles through the
		/// bindings set in the constructor.
		/// </summary>
		public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness",
			typeof(double), typeof(ResizingManipulators),
			new PropertyMetadata(0.015));

		public double Thickness
		{
			get { return (double) GetValue(ThicknessProperty); }
			set { SetValue(ThicknessProperty, value); }
		}

		public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius",
			typeof(double), typeof(ResizingManipulators),
			new PropertyMetadata(0.07));

		public double Radius
		{
			get { return (double) GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		/// <summary>
		/// Hides only the Z handle. Its length is still updated from Size while hidden, but its
		/// offset transform is not.
		/// </summary>
		public static readonly DependencyProperty IsZVisibileProperty = DependencyProperty.Register("IsZVisibile",
			typeof(bool), typeof(ResizingManipulators),
			new PropertyMetadata(true, OnIsZVisibleChanged));

		public bool IsZVisibile
		{
			get { return (bool) GetValue(IsZVisibileProperty); }
			set { SetValue(IsZVisibileProperty, value); }
		}

		public event System.EventHandler<ValueChangeEventArgs<Size3D>> SizeChanged;

		public ResizingManipulators()
		{
			_resizingX = new ResizingManipulator
						 {
							 Axis = new Vector3D(1, 0, 0),
							 Brush = DefaultBrushX
						 };

			_resizingY = new ResizingManipulator
						 {
							 Axis = new Vector3D(0, 1, 0),
							 Brush = DefaultBrushY
						 };

			_resizingZ = new ResizingManipulator
						 {
							 Axis = new Vector3D(0, 0, 1),
							 Brush = DefaultBrushZ
						 };

			BindingOperations.SetBinding(_resizingX, ResizingManipulator.ThicknessProperty, new Binding("Thickness") { Source = this });
			BindingOperations.SetBinding(_resizingY, ResizingManipulator.ThicknessProperty, new Binding("Thickness") { Source = this });
			BindingOperations.SetBinding(_resizingZ, ResizingManipulator.ThicknessProperty, new Binding("Thickness") { Source = this });

			BindingOperations.SetBinding(_resizingX, ResizingManipulator.RadiusProperty, new Binding("Radius") { Source = this });
			BindingOperations.SetBinding(_resizingY, ResizingManipulator.RadiusProperty, new Binding("Radius") { Source = this });
			BindingOperations.SetBinding(_resizingZ, ResizingManipulator.RadiusProperty, new Binding("Radius") { Source = this });

			_resizing = new ModelVisual3D
						{
							Children = {_resizingX, _resizingY, _resizingZ}
						};

			_resizingX.LengthChanged += OnLengthXChanged;
			_resizingY.LengthChanged += OnLengthYChanged;
			_resizingZ.LengthChanged += OnLengthZChanged;

			_resizingX.ManipulationStarted += OnManipulationStarted;
			_resizingY.ManipulationStarted += OnManipulationStarted;
			_resizingZ.ManipulationStarted += OnManipulationStarted;

			_resizingX.ManipulationCompleted += OnManipulationCompleted;
			_resizingY.ManipulationCompleted += OnManipulationCompleted;
			_resizingZ.ManipulationCompleted += OnManipulationCompleted;

			_resizingX.ManipulationDelta += OnManipulationDelta;
			_resizingY.ManipulationDelta += OnManipulationDelta;
			_resizingZ.ManipulationDelta += OnManipulationDelta;

			Children.Add(_resizing);
		}

		protected override void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarges)
		{
			BindManipulatorsToTarget();
		}

		private void SetResizingZVisible(bool visible)
		{
			_resizingZ.Visibility = visible ? Visibility.Visible : Visibility.Hidden;

			// Showing Z again re-applies the size, because its offset is skipped while it is
			// hidden.
			if (visible)
				ApplySizeToManipulators();
		}

		private void BindManipulatorsToTarget()
		{
			// Replaces the previous binding, so the group follows the current Target's Transform.
			BindingOperations.SetBinding(_resizing, Visual3D.TransformProperty, new Binding("Transform") { Source = Target });
		}

		private void ApplySizeToManipulators()
		{
			// Nearly.Equals guards each write, because a handle drag sets Length, which sets Size,
			// which calls back here. For example, an X length of 1.5 gives Size.X 3; then 3 / 2 =
			// 1.5 matches and the write is skipped, which ends the loop.
			var lengthX = Size.X / 2.0;

			if (!Nearly.Equals(_resizingX.Length, lengthX))
				_resizingX.Length = lengthX;

			if (!Nearly.Equals(_resizingY.Length, Size.Y))
				_resizingY.Length = Size.Y;

			var length = Size.Z / 2.0;

			if (!Nearly.Equals(_resizingZ.Length, length))
				_resizingZ.Length = length;

			// Places the handle origins at -Size.Y/2; for example, a height of 2 puts them at y =
			// -1.
			_resizingX.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
			_resizingY.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);

			if (IsZVisibile)
				_resizingZ.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
		}

		#region Event Handling

		private void OnLengthXChanged(object sender, ValueChangeEventArgs<double> args)
		{
			// The X handle spans half the width, so the width is twice the new length.
			Size = new Size3D(args.NewValue * 2, Size.Y, Size.Z);
		}

		private void OnLengthYChanged(object sender, ValueChangeEventArgs<double> args)
		{
			Size = new Size3D(Size.X, args.NewValue, Size.Z);
		}

		private void OnLengthZChanged(object sender, ValueChangeEventArgs<double> args)
		{
			// The Z handle likewise spans half the depth.
			Size = new Size3D(Size.X, Size.Y, args.NewValue * 2);
		}

		/// <summary>
		/// Static mehtod that handles any changes in the Size of this element
		/// </summary>
		/// <param name="obj">The object triggering the event</param>
		/// <param name="e">The event arguments for the size changed change</param>
		private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var manipulators = obj as ResizingManipulators;

			// Applies the new size to the handles before raising SizeChanged, so listeners see
			// handles that are already in step.
			if (manipulators == null) return;

			manipulators.ApplySizeToManipulators();
			manipulators.SizeChanged?.Invoke(manipulators, new ValueChangeEventArgs<Size3D>((Size3D) e.OldValue, (Size3D) e.NewValue));
		}

		private static void OnIsZVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			(obj as ResizingManipulators)?.SetResizingZVisible((bool) e.NewValue);
		}

		#endregion
	}
}
