/*
 * Defines an isosceles trapezoid whose top edge is narrowed through one handle on its top-left
 * corner. Dragging moves both top corners inward by the same amount, and the inset is saved as a
 * fraction of Size.Width.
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

namespace Sytazo.Paint.Features.Elements.Shapes {
	internal class Trapezoid : ShapeBase {
		public Trapezoid() {
			KeyPoints = new PointCollection {
				new Point(50, 0),
				new Point(150, 0),
				new Point(200, 150),
				new Point(0, 150)
			};
		}

		protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size) {
			return new TextEditorLocationInfoSetResult {
				Width = 0.6 * size.Width,
			};
		}

		protected override void ClearAndSetControlPoints() {
			ControlPoints.Clear();
			ControlPoints.Add(0, KeyPoints.First());
		}

		public override void DrawPreviewGeometry(int index, Point point) {
			if (index < 0 || index >= KeyPoints.Count) return;
			double placeForX = point.X;
			if (placeForX < 0) {
				placeForX = 0;
			} else if (placeForX > Size.Width / 2) {
				placeForX = Size.Width / 2;
			}
			var changePoint = new Point(placeForX, 0);
			KeyPoints[0] = changePoint;
			// Top-right mirrors top-left about the centre. Example: at width 200, dragging to 30
			// gives a top edge from (30, 0) to (170, 0).
			KeyPoints[1] = new Point(Size.Width - placeForX, 0);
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
			// The fraction is scaled by the current Size, so Size must be set before this runs;
			// both top corners are rebuilt from it.
			double scaleX = adjusts[0].ScaleX;
			KeyPoints[0] = new Point(scaleX * Size.Width, KeyPoints[0].Y);
			KeyPoints[1] = new Point((1 - scaleX) * Size.Width, KeyPoints[1].Y);
		}
	}
}
