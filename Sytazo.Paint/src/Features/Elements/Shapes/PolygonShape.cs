/*
 * Builds a regular polygon whose vertex count comes from the Sides dependency property. Changing
 * Sides runs SidesChanged, which rebuilds the key points through CreatePolygon on a circle of
 * radius 75 centred at (75, 75). The save methods keep the count in a single adjust.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes {
	internal class PolygonShape : ShapeBase {

		public PolygonShape() {
			CreatePolygon();
		}

		/// <summary>
		/// Sides defaults to 5, and the validation callback rejects values below 3, so WPF throws
		/// when such a value is set, including one read back from a saved file.
		/// </summary>
		public static readonly DependencyProperty SidesProperty = DependencyProperty.Register(
			"Sides", typeof(int), typeof(PolygonShape), new PropertyMetadata(5, SidesChanged), SidesChangedCallback);

		public void CreatePolygon() {
			KeyPoints = new PointCollection(GetRegularPolygonPoints(Sides, 75, 75, 75));
			RefreshKeyPoints();
		}

		protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size) {
			return new TextEditorLocationInfoSetResult {
				Width = 0.6 * size.Width,
			};
		}

		public List<Point> GetRegularPolygonPoints(int sideCount, int middleX, int middleY, int length) {
			List<Point> result = new List<Point>();
			double startRadian;
			double endRadian;
			// Even counts start at angle −π, putting a vertex at the far left; odd counts start at
			// −π/2, which with Y growing downward puts a vertex at the top. Example for 5:
			// vertices at −90°, −18°, 54°, 126° and 198°.
			if (sideCount % 2 == 0) {
				startRadian = -Math.PI;
				endRadian = Math.PI;
			} else {
				startRadian = -Math.PI / 2;
				endRadian = Math.PI / 2 * 3;
			}
			var deltaRadian = 2 * Math.PI / sideCount;
			while (startRadian < endRadian) {
				float x = (float)(Math.Cos(startRadian) * length + middleX);
				float y = (float)(Math.Sin(startRadian) * length + middleY);
				// Repeated floating-point steps can leave the angle just below endRadian after the
				// last vertex, and this guard keeps that extra point out.
				if (result.Count < sideCount) {
					result.Add(new Point(x, y));
				}
				startRadian += deltaRadian;
			}
			return result;
		}

		// 多边形条数
		public int Sides {
			get { return (int)GetValue(SidesProperty); }
			set { SetValue(SidesProperty, value); }
		}

		public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
			Sytazo.Storage.Standard.PresetGeometry presetGeometry = new Sytazo.Storage.Standard.PresetGeometry {
				GeometryType = ShapeType.ToString()
			};
			presetGeometry.Adjusts = new List<AdjustSaveInfo>() {
				new AdjustSaveInfo() {
					Id = "0",
					ScaleX = Sides
				}
			};
			return presetGeometry;
		}

		public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
			var adjusts = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry)?.Adjusts;
			if (adjusts == null) return;
			// The count is stored in ScaleX and truncated back to int; assigning it goes through
			// the validation callback and SidesChanged.
			if (adjusts.Count > 0) Sides = (int)adjusts[0].ScaleX;
		}

		private static bool SidesChangedCallback(object value) {
			return (int)value >= 3;
		}

		private static void SidesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (d is not PolygonShape shape) return;
			shape.Sides = (int)e.NewValue;
			shape.CreatePolygon();
		}
	}
}
