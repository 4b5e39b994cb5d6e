/*
 * Provides a base for 3D visuals that hold a group of manipulator handles around a target visual.
 * Derived classes wire their child handles' start, delta and completion events to the protected
 * relay methods, which re-raise them as this container's own events, and they override
 * OnTargetChanged to react when Target is replaced.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Sytazo.Paint.Geometry3D
{
	public abstract class Manipulators : ModelVisual3D, IManipulators
	{
		public event EventHandler ManipulationStarted;
		public event EventHandler ManipulationCompleted;
		public event EventHandler ManipulationDelta;

		public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target",
			typeof(ModelVisual3D), typeof(Manipulators),
			new PropertyMetadata(null, OnTargetChanged));

		public ModelVisual3D Target
		{
			get { return (ModelVisual3D) GetValue(TargetProperty); }
			set { SetValue(TargetProperty, value); }
		}

		protected readonly Brush DefaultBrushX = new SolidColorBrush(Color.FromArgb(255, 235, 99, 65));
		protected readonly Brush DefaultBrushY = new SolidColorBrush(Color.FromArgb(255, 103, 194, 85));
		protected readonly Brush DefaultBrushZ = new SolidColorBrush(Color.FromArgb(255, 84, 155, 235));
		protected readonly Brush DefaultBrushUniversal = Brushes.Transparent;

		protected Manipulators()
		{
		}

		/// <summary>
		/// The relay methods ignore the incoming sender and re-raise with this as sender, so
		/// subscribers see the container rather than the individual handle that moved.
		/// </summary>
		protected void OnManipulationStarted(object sender, EventArgs e)
		{
			ManipulationStarted?.Invoke(this, e);
		}

		protected void OnManipulationCompleted(object sender, EventArgs e)
		{
			ManipulationCompleted?.Invoke(this, e);
		}

		protected void OnManipulationDelta(object sender, EventArgs e)
		{
			ManipulationDelta?.Invoke(this, e);
		}

		protected virtual void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
		{
		}

		protected virtual void OnSizeChanged(Size3D oldSize, Size3D newSize)
		{
		}

		/// <summary>
		/// Routes the dependency-property callback to the virtual overload; a value that is not a
		/// ModelVisual3D arrives there as null.
		/// </summary>
		private static void OnTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((Manipulators) obj).OnTargetChanged(args.OldValue as ModelVisual3D, args.NewValue as ModelVisual3D);
		}
	}
}
