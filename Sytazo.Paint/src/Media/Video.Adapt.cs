/*
 * Keeps the thumbnail and play button upright as the control rotates, and retries a failed source
 * by re-running the source change.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Controls;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Rect = System.Windows.Rect;
using TimeSpan = System.TimeSpan;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Media
{
	public sealed partial class Video
	{
		private void SetRightInnerControl()
		{
			if (_isRotatedMovieAdjusted)
			{
				//确保缩略图居中
				View.RenderTransformOrigin = new Point(0.5, 0.5);
				View.LayoutTransform = new RotateTransform(NaturalVideoRotation);
			}

			// The inner parts counter-rotate against the control. For example, with Rotation 30
			// and an adjusted video whose NaturalVideoRotation is 90, they turn by -120.
			var rotateTransform = new RotateTransform(_isRotatedMovieAdjusted ? -Rotation - NaturalVideoRotation : -Rotation);
			View.DefaultThumbnailImage.LayoutTransform = rotateTransform;
			View.PlayButton.LayoutTransform = rotateTransform;
		}

		public override void Refresh()
		{
			if (!IsFailed)
			{
				return;
			}
			// The name is saved first because OnSourceChanged resets FileName from the source
			// path, and the saved name is then put back.
			var name = FileName;
			OnSourceChanged();
			FileName = name;
			IsFailed = false;
			OnMediaRefreshed();
		}

		private void Video_Rotated(object sender, ValueChangedRoutedEventArgs<double> e)
		{
			SetRightInnerControl();
		}
	}
}
