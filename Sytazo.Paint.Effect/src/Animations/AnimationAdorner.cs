using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// Draws nothing itself; subscribers to OnRendering paint into its DrawingContext.
	/// </summary>
	public class AnimationAdorner : Adorner
	{
		/// <summary>
		/// Occure when the Adorner is rendering.
		/// </summary>
		public event Action<DrawingContext> OnRendering;

		public AnimationAdorner(FrameworkElement adornedElement)
			: base(adornedElement)
		{
			// The size is fixed from the element's actual size at construction. Later resizes of
			// the element do not change it.
			this.Width = adornedElement.ActualWidth;
			this.Height = adornedElement.ActualHeight;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (OnRendering != null)
				OnRendering(drawingContext);
		}

		/// <summary>
		/// When CreateOverride is set, its result is returned instead of a new AnimationAdorner.
		/// </summary>
		public static AnimationAdorner Create(FrameworkElement adornedElement)
		{
			if (CreateOverride == null)
			{
				return new AnimationAdorner(adornedElement);
			}
			return CreateOverride(adornedElement);
		}

		/// <summary>
		/// The factory to create AnimationAdorner, if the factory is not null, Create method will return it's result.
		/// This property is for service provider override.
		/// </summary>
		public static Func<FrameworkElement, AnimationAdorner> CreateOverride { get; set; }

		public Size GetElementDesiredSize()
		{
			return new Size(Width, Height);
		}
	}
}
