/*
 * Defines a rhombus through the midpoints of the four sides of a 150 × 150 box, with the text
 * editor set to 60% of the shape's width.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes {
	internal class Rhombus : ShapeBase {
		public Rhombus() {
			KeyPoints = new PointCollection {
				new Point(75, 0),
				new Point(150, 75),
				new Point(75, 150),
				new Point(0, 75),
			};
		}

		protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size) {
			return new TextEditorLocationInfoSetResult {
				Width = 0.6 * size.Width,
			};
		}
	}
}
