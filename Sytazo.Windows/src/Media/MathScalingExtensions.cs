using System;
using System.Windows;

namespace Sytazo.Windows.Media
{
	/// <summary>
	///     Contains extension methods related to scaling values.
	/// </summary>
	internal static class MathScalingExtensions
	{
		/// <summary>
		///     Scale a size.
		///     Equivalent to `new Size(size.Width * scalingFactor.Width, size.Height * scalingFactor.Height)`
		/// </summary>
		internal static Size ToScaledSize(this Size size, Size scalingFactor)
		{
			return ToScaledSize(size, scalingFactor.Width, scalingFactor.Height);
		}

		/// <summary> 
		///     Scale a size.
		///     Equivalent to `new Size(size.Width * scaleX, size.Height * scaleY)`  
		/// </summary>
		internal static Size ToScaledSize(this Size size, double scaleX, double scaleY)
		{
			// The Size constructor throws if either scale is negative and the product is therefore
			// negative.
			return new Size(size.Width * scaleX, size.Height * scaleY);
		}

		/// <summary>
		///     Scale a <see cref="Rect" />.
		///     Equivalent to `new Rect(left * scale.Width, top * scale.Height, width * scale.Width, height * scale.Height)`
		/// </summary>
		internal static Rect ToScaledRect(this Rect rect, Size scalingFactor)
		{
			return ToScaledRect(rect, scalingFactor.Width, scalingFactor.Height);
		}

		/// <summary>
		///     Scale a <see cref="Rect" />.
		///     Equivalent to `new Rect(left * scaleX, top * scaleY, width * scaleX, height * scaleY)`
		/// </summary>
		/// <param name="rect">The <see cref="Rect" /> to scale.</param>
		/// <param name="scaleX">The scale on X.</param>
		/// <param name="scaleY">The scale on Y.</param>
		/// <returns>The scaled <see cref="Rect" />.</returns>
		internal static Rect ToScaledRect(this Rect rect, double scaleX, double scaleY)
		{
			// A negative scale gives a negative width or height, and the Rect constructor throws
			// on that. Scaling Rect.Empty also throws, because its width is negative infinity.
			return new Rect(rect.Left * scaleX, rect.Top * scaleY, rect.Width * scaleX, rect.Height * scaleY);
		}

		/// <summary>
		///     Equivalent to `new Rect(
		///     relativeViewbox.Left * originSize.Width,
		///     relativeViewbox.Top *originSize.Height,
		///     relativeViewbox.Width *originSize.Width,
		///     relativeViewbox.Height *originSize.Height)`
		/// </summary>
		internal static Rect ToAbsoluteViewbox(this Rect relativeViewbox, Size originSize)
		{
			// A relative view box holds fractions of the origin size. For example, (0.25, 0, 0.5,
			// 1) on a 200x100 origin gives (50, 0, 100, 100).
			return new Rect(relativeViewbox.Left * originSize.Width,
				relativeViewbox.Top * originSize.Height,
				relativeViewbox.Width * originSize.Width,
				relativeViewbox.Height * originSize.Height);
		}

		/// <summary>
		///     Value equals to expression:
		///     `new Int32Rect((int)Math.Round(r.Left), (int)Math.Round(r.Top), (int)Math.Round(r.Width), (int)Math.Round(r.Height))`
		/// </summary>
		internal static Int32Rect ToInt32Rect(this Rect rect)
		{
			// Each field is rounded on its own, so the right edge can move. Left 1.5 and width 1.5
			// end at 3.0, but they round to 2 and 2, which ends at 4. Math.Round rounds halves to
			// even, so 2.5 becomes 2 and 3.5 becomes 4.
			return new Int32Rect(
				(int)Math.Round(rect.Left),
				(int)Math.Round(rect.Top),
				(int)Math.Round(rect.Width),
				(int)Math.Round(rect.Height));
		}
	}
}
