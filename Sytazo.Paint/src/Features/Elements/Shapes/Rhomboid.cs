/*
 * Defines a parallelogram whose slant is changed through one handle at the top-left corner.
 * Dragging moves the top-left and bottom-right corners by mirrored amounts. The slant is saved as
 * that corner's X over Size.Width.
 */
using System.Windows;
using System.Windows.Media;
using System.Linq;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes {
	internal class Rhomboid : ShapeBase {
		public Rhomboid() {
			KeyPoints = new PointCollection {
				new Point(50, 0),
				new Point(200, 0),
				new Point(150, 150),
				new Point(0, 150)
			};
		}

		protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size) {
			return new TextEditorLocationInfoSetResult {
				Width = 0.6 * size.Width,
				Margin = new Thickness(0, 0, 0, 0),
				ContainerMargin = new Thickness(0, 0, 0, 0)
			};
		}

		/// <summary>
		/// Only the top-left key point is exposed as a handle, under index 0.
		/// </summary>
		protected override void ClearAndSetControlPoints() {
			ControlPoints.Clear();
			ControlPoints.Add(0, KeyPoints.First());
		}

		public override void DrawPreviewGeometry(int index, Point point) {
			if (index < 0 || index >= KeyPoints.Count) return;
			double placeForX = point.X;
			// The handle stays between 0 and Size.Width − 1.
			if (placeForX < 0) {
				placeForX = 0;
			} else if (placeForX > Size.Width - 1) {
				placeForX = Size.Width - 1;
			}
			var changePoint = new Point(placeForX, 0);
			KeyPoints[0] = changePoint;
			// Bottom-right is set to Width − x, so the bottom edge is inset by the same amount the
			// top edge is offset and the sides stay parallel. Example: at width 200, dragging to
			// 80 gives top-left (80, 0) and bottom-right (120, 150).
			KeyPoints[2] = new Point(Size.Width - placeForX, KeyPoints[2].Y);
			ControlPoints[index] = changePoint;
			RedrawGeometry();
		}

		public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
			Sytazo.Storage.Standard.PresetGeometry presetGeometry = new Sytazo.Storage.Standard.PresetGeometry {
				GeometryType = ShapeType.ToString()
			};
			var adjusts = new System.Collections.Generic.List<AdjustSaveInfo>(1) {
				new AdjustSaveInfo {
					Id = "0",
					ScaleX = KeyPoints[0].X / Size.Width,
				}
			};
			presetGeometry.Adjusts = adjusts;
			return presetGeometry;
		}

		public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
			if (saveInfo.Geometry == null) return;
			var adjusts = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry).Adjusts;
			if (adjusts == null) return;
			// The stored fraction is scaled by the current Size, and bottom-right is derived as (1
			// − fraction) × width, matching DrawPreviewGeometry.
			double scaleX = adjusts[0].ScaleX;
			KeyPoints[0] = new Point(scaleX * Size.Width, KeyPoints[0].Y);
			KeyPoints[2] = new Point((1 - scaleX) * Size.Width, KeyPoints[2].Y);
		}

		public override void SetSymmetry() {
			IsMirror = !IsMirror;
			SetKeypointsSymmetry();
			RedrawGeometry();
			// The handle is reset from the new KeyPoints[0] after the redraw.
			ClearAndSetControlPoints();
		}
	}
}
