/*
 * Draws a crescent by subtracting one circle from another and lets the user reshape it through a
 * single drag handle. KeyPoints[1] is the centre of the visible circle and KeyPoints[2] the centre
 * of the cutting circle. KeyPoints[0] sits on the cutting circle's inner edge and is the only
 * point ClearAndSetControlPoints exposes as a handle. DrawPreviewGeometry moves that handle and
 * resizes the cutting circle, then RedrawGeometry rebuilds the excluded geometry and takes Size
 * from its bounds. RefreshPointsByGeometryBounds ends a drag by shifting all key points so the
 * bounds start at the origin, and the save methods store points and radii as fractions of Size.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes {
	public class MoonShape : ShapeBase {
		private const double CenterCircleRadius = 75;
		/// <summary>
		/// Limits for the handle's X as multiples of the centre point's X; with the default centre
		/// X of 75 the handle stays between 38 and 112.5.
		/// </summary>
		private const double MinControlScale = 0.5066666666666667;
		private const double MaxControlScale = 1.5;
		/// <summary>
		/// The default handle X equals the default cutting-circle centre less its radius, 124.03 −
		/// 65.97 = 58.06, so the handle starts exactly on the cutting circle's left edge.
		/// </summary>
		private const double DefaultControlX = 58.06;
		private const double DefaultInvisibleCircleX = 124.03;

		/// <summary>
		/// Width of the shape at the last redraw outside a drag; the mirrored clamp measures from
		/// it, so the range does not move while the preview keeps changing Size.
		/// </summary>
		private double originalWidth;
		private Size invisibleCircleSize;
		private Size centerCircleSize;
		private bool isPreviewing;


		/// <summary>
		/// These hold radii, not diameters, because RedrawGeometry passes Width and Height as
		/// EllipseGeometry radii.
		/// </summary>
		public Size InvisibleCircleSize {
			get { return invisibleCircleSize; }
			set { invisibleCircleSize = value; }
		}

		public Size CenterCircleSize {
			get { return centerCircleSize; }
			set { centerCircleSize = value; }
		}

		public MoonShape() {
			InvisibleCircleSize = new Size(65.97, 65.97);
			CenterCircleSize = new Size(CenterCircleRadius, CenterCircleRadius);

			KeyPoints = new PointCollection {
				new Point(DefaultControlX, 75),
				new Point(75, 75),
				new Point(DefaultInvisibleCircleX, 75)
			};
		}

		public override void RedrawGeometry() {
			EllipseGeometry cutCircle = new EllipseGeometry(KeyPoints[1], CenterCircleSize.Width, CenterCircleSize.Height);
			EllipseGeometry hyphenCircle = new EllipseGeometry(KeyPoints[2], InvisibleCircleSize.Width, InvisibleCircleSize.Height);
			// Exclude keeps the part of the centre circle outside the cutting circle; with the
			// defaults the centre circle spans X 0 to 150 and the cutting circle 58.06 to 190,
			// leaving the crescent on the left.
			PathGeometry combinedGeometry = Geometry.Combine(cutCircle, hyphenCircle, GeometryCombineMode.Exclude, null);
			BaseGeometry = combinedGeometry;
			Size = BaseGeometry.Bounds.Size;
			// During a drag isPreviewing is set, so originalWidth keeps the width from before the
			// drag began.
			if (!isPreviewing) originalWidth = Size.Width;
			InvalidateVisual();
		}

		protected override void ClearAndSetControlPoints() {
			ControlPoints.Clear();
			ControlPoints.Add(0, KeyPoints[0]);
		}

		public override void DrawPreviewGeometry(int index, Point point) {
			if (index < 0 || index >= KeyPoints.Count) return;
			isPreviewing = true;
			// Unmirrored, the range scales with the centre point's X; mirrored, it is measured
			// back from originalWidth by the same multiples of the centre radius, because the
			// handle then lies on the other side.
			double minX = IsMirror ? originalWidth - MaxControlScale * CenterCircleSize.Width : KeyPoints[1].X * MinControlScale;
			double maxX = IsMirror ? originalWidth - MinControlScale * CenterCircleSize.Width : KeyPoints[1].X * MaxControlScale;
			double placeX = point.X < minX ? minX : point.X > maxX ? maxX : point.X;
			// Half the handle's movement: the cutting circle's centre shifts by it and its radius
			// changes by it, so the inner edge follows the handle while the far edge stays put.
			// Example unmirrored: dragging from 58.06 to 78.06 gives 10, radius 65.97 → 55.97 and
			// centre 124.03 → 134.03, so the left edge lands on 78.06 and the right edge stays at
			// 190.
			double distance = (placeX - KeyPoints[0].X) / 2;
			KeyPoints[0] = new Point(placeX, KeyPoints[0].Y);
			// Height changes in the same proportion as Width, so an elliptical cutting circle
			// keeps its aspect.
			double ratio = InvisibleCircleSize.Height / InvisibleCircleSize.Width;
			// Mirrored, the cutting circle lies left of the centre, so a positive shift grows the
			// radius and its right edge tracks the handle instead.
			double InvisiWidth = IsMirror ? InvisibleCircleSize.Width + distance : InvisibleCircleSize.Width - distance;
			double InvisiHeight = IsMirror ? InvisibleCircleSize.Height + distance * ratio : InvisibleCircleSize.Height - distance * ratio;
			InvisibleCircleSize = new Size(InvisiWidth, InvisiHeight);
			KeyPoints[2] = new Point(KeyPoints[2].X + distance, KeyPoints[2].Y);
			ClearAndSetControlPoints();
			RedrawGeometry();
		}

		public override void RefreshKeyPoints() {
			ClearAndSetControlPoints();
			RedrawGeometry();
			SetTextLocationInfo();
		}

		public override void RefreshPointsByGeometryBounds() {
			// Clearing isPreviewing here lets the following RedrawGeometry record originalWidth
			// again.
			isPreviewing = false;
			Rect geometryBounds = BaseGeometry.Bounds;
			// Every key point is moved by the negative of the bounds' top-left corner, so the
			// geometry's bounding box starts at (0, 0).
			Vector vector = new Vector(-geometryBounds.Left, -geometryBounds.Top);
			for (int i = 0; i < KeyPoints.Count; i++) {
				Point keyPoint = KeyPoints[i];
				KeyPoints[i] = keyPoint + vector;
			}
			ClearAndSetControlPoints();
			RedrawGeometry();
		}

		public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
			Sytazo.Storage.Standard.PresetGeometry presetGeometry = new Sytazo.Storage.Standard.PresetGeometry {
				GeometryType = ShapeType.ToString()
			};
			// Ids 0 to 2 hold the key points and ids 3 and 4 the cutting and centre radii, each
			// divided by Size so the shape can be restored at another size.
			var adjusts = new System.Collections.Generic.List<AdjustSaveInfo>() {
				new AdjustSaveInfo {
					Id = "0",
					ScaleX = KeyPoints[0].X / Size.Width,
					ScaleY = KeyPoints[0].Y / Size.Height,
				},
				new AdjustSaveInfo {
					Id = "1",
					ScaleX = KeyPoints[1].X / Size.Width,
					ScaleY = KeyPoints[1].Y / Size.Height,
				},
				new AdjustSaveInfo {
					Id = "2",
					ScaleX = KeyPoints[2].X / Size.Width,
					ScaleY = KeyPoints[2].Y / Size.Height,
				},
				new AdjustSaveInfo {
					Id = "3",
					ScaleX = InvisibleCircleSize.Width / Size.Width,
					ScaleY = InvisibleCircleSize.Height / Size.Height,
				},
				new AdjustSaveInfo {
					Id = "4",
					ScaleX = CenterCircleSize.Width / Size.Width,
					ScaleY = CenterCircleSize.Height / Size.Height,
				}
			};
			presetGeometry.Adjusts = adjusts;
			return presetGeometry;
		}

		public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
			var adjusts = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry)?.Adjusts;
			if (adjusts == null) return;
			// Each value is multiplied by the current Size, so Size must already hold the restored
			// size; entries past the end of the list keep their current values.
			if (adjusts.Count > 0) KeyPoints[0] = new Point(adjusts[0].ScaleX * Size.Width, adjusts[0].ScaleY * Size.Height);
			if (adjusts.Count > 1) KeyPoints[1] = new Point(adjusts[1].ScaleX * Size.Width, adjusts[1].ScaleY * Size.Height);
			if (adjusts.Count > 2) KeyPoints[2] = new Point(adjusts[2].ScaleX * Size.Width, adjusts[2].ScaleY * Size.Height);
			if (adjusts.Count > 3) InvisibleCircleSize = new Size(adjusts[3].ScaleX * Size.Width, adjusts[3].ScaleY * Size.Height);
			if (adjusts.Count > 4) CenterCircleSize = new Size(adjusts[4].ScaleX * Size.Width, adjusts[4].ScaleY * Size.Height);
		}

		public override void SetSymmetry() {
			IsMirror = !IsMirror;
			for (int i = 0; i < KeyPoints.Count; i++) {
				// Each point is reflected across the shape's vertical centre line while the radii
				// stay the same, so the crescent opens the other way.
				KeyPoints[i] = new Point(Size.Width - KeyPoints[i].X, KeyPoints[i].Y);
			}
			ClearAndSetControlPoints();
			RedrawGeometry();
		}
	}
}
