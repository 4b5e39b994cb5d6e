/*
 * Draws a rectangle that can carry a mark: an open, dashed polyline through three draggable
 * control points, drawn alongside the outline. The control points are kept as fractions of Size in
 * markScaleX and markScaleY. ClearAndSetControlPoints recomputes them after any resize, and
 * DrawPreviewGeometry writes dragged positions back as fractions. RedrawGeometry builds the mark
 * after the base outline, OnRender paints outline and mark with separate pens, and the save
 * methods persist the fractions only when HasMark is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Brush = System.Windows.Media.Brush;
using DashStyle = System.Windows.Media.DashStyle;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes {
	internal class RectangleShape : ShapeBase {

		private bool hasMark;

		private StreamGeometry markGeometry;

		private Geometry outlineGeometry;

		/// <summary>
		/// Fractions of Size for control points 1 to 3, stored at index key − 1; a negative X
		/// places a point left of the rectangle. At 150 × 100 the defaults give (0, 12.5), (−23.3,
		/// 12.5) and (−50, 110).
		/// </summary>
		private readonly double[] markScaleX = { 0, -0.15555555555555556, -0.3333333333333333 };
		private readonly double[] markScaleY = { 0.125, 0.125, 1.1 };

		private readonly Pen markPen;

		public bool HasMark {
			get => hasMark;
			set {
				hasMark = value;
				// Setting HasMark replaces the key points with a 150 × 100 rectangle, unlike the
				// 150 × 150 one the constructor creates.
				KeyPoints = new PointCollection() {
					new Point(0, 0),
					new Point(150, 0),
					new Point(150, 100),
					new Point(0, 100)
				};
			}
		}

		public RectangleShape() {
			markPen = new Pen(GetStroke(), GetThickness()) {
				DashStyle = new DashStyle(DashArray, 1),
				StartLineCap = PenLineCap.Round,
				EndLineCap = PenLineCap.Round,
			};

			Size = new Size(150, 150);
			KeyPoints = new PointCollection() {
				new Point(0, 0),
				new Point(150, 0),
				new Point(150, 150),
				new Point(0, 150)
			};
		}

		private double GetThickness() {
			// A thickness within 0.001 of zero is replaced by 1, so the mark and outline still
			// have a visible width.
			return Math.Abs(StrokeThickness) < 0.001 ? 1 : StrokeThickness;
		}

		protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size) {
			double GetSize() {
				// Below a width of 140 the text takes 6/7 of the width, otherwise the width less
				// 20.
				double width = 0.8571428571428571 * size.Width;
				if (size.Width - width < 20)
					return width;
				return size.Width - 20;
			}
			return new TextEditorLocationInfoSetResult {
				Width = GetSize(),
				Margin = new Thickness(0, 0, 0, 0),
				ContainerMargin = new Thickness(0, 0, 0, 0)
			};
		}

		/// <summary>
		/// The mark uses Stroke unless it is white or has no colour; in that case it takes the Fill
		/// brush instead.
		/// </summary>
		private Brush GetStroke() {
			if (!(ColorHelper.IsWhiteColor(Stroke?.ToString()) ||
			      ColorHelper.IsNoColor(Stroke?.ToString())))
				return Stroke;
			return Fill;
		}

		public override void RedrawGeometry() {
			// The base redraw runs first; markGeometry is reset so OnRender falls back to the
			// plain outline when there is no mark.
			base.RedrawGeometry();
			markGeometry = null;
			if (!hasMark)
				return;
			markGeometry = new StreamGeometry();
			using (StreamGeometryContext ctx = markGeometry.Open()) {
				ctx.BeginFigure(ControlPoints[1], true /* is filled */, false /* is closed */);
				ctx.LineTo(ControlPoints[2], true /* is stroked */, IsSmoothJoin /* is smooth join */);
				ctx.LineTo(ControlPoints[3], true /* is stroked */, IsSmoothJoin /* is smooth join */);
			}
			LineGeometry baseBottomLine = new LineGeometry(ControlPoints[1], ControlPoints[2]);
			LineGeometry markLine = new LineGeometry(ControlPoints[2], ControlPoints[3]);
			var subLineGeometry = new GeometryGroup();
			subLineGeometry.Children = new GeometryCollection(2) { baseBottomLine, markLine };
			// BaseGeometry becomes a group of the mark lines and the outline, while
			// outlineGeometry keeps the bare outline for OnRender to draw with the main pen.
			outlineGeometry = BaseGeometry;
			var resultGeometry = new GeometryGroup();
			resultGeometry.Children = new GeometryCollection(2) { subLineGeometry, BaseGeometry };

			this.BaseGeometry = resultGeometry;
			InvalidateVisual();
		}

		public override string GetShapePath() {
			if (!HasMark) return base.GetShapePath();
			// With a mark, the path is the outlined rectangle followed by the mark widened by
			// markPen, both formatted with the invariant culture so numbers use a dot.
			var sb = BaseGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture)
					+ markGeometry.GetWidenedPathGeometry(markPen).ToString(CultureInfo.InvariantCulture);
			return sb;
		}

		public override void DrawPreviewGeometry(int index, Point point) {
			if (index < 0 || index >= KeyPoints.Count) return;
			// Handle indexes are 1 to 3, matching the keys ClearAndSetControlPoints uses. The
			// dragged point is also stored as a fraction, so later recomputation returns the same
			// spot.
			ControlPoints[index] = point;
			markScaleX[index - 1] = point.X / Size.Width;
			markScaleY[index - 1] = point.Y / Size.Height;
			RedrawGeometry();
		}

		protected override void ClearAndSetControlPoints() {
			// Without a mark no control points are set, so the plain rectangle has no handles.
			if (!hasMark) return;
			ControlPoints.Clear();
			ControlPoints.Add(1, new Point(Size.Width * markScaleX[0], Size.Height * markScaleY[0]));
			ControlPoints.Add(2, new Point(Size.Width * markScaleX[1], Size.Height * markScaleY[1]));
			ControlPoints.Add(3, new Point(Size.Width * markScaleX[2], Size.Height * markScaleY[2]));
		}

		protected override void OnRender(DrawingContext drawingContext) {
			if (markGeometry != null) {
				Pen mainPen = DefaultPen.Clone();
				RefreshPen(mainPen);
				mainPen.Thickness = GetThickness();
				drawingContext.DrawGeometry(Fill, mainPen, outlineGeometry ?? BaseGeometry);

				// Pen settings are refreshed on every render, so changes to stroke, thickness or
				// dash pattern reach the mark.
				RefreshPen(markPen);
				markPen.Brush = GetStroke();
				markPen.Thickness = GetThickness();
				markPen.DashStyle = new DashStyle(DashArray, 1);
				drawingContext.DrawGeometry(Brushes.Transparent, markPen, markGeometry);
			} else {
				Pen tempPen = DefaultPen.Clone();
				RefreshPen(tempPen);
				// Without a mark the raw StrokeThickness is used, so the minimum of 1 from
				// GetThickness applies only when a mark is drawn.
				tempPen.Thickness = StrokeThickness;
				drawingContext.DrawGeometry(Fill, tempPen, BaseGeometry);
			}
		}

		public override void SetSymmetry() {
			IsMirror = !IsMirror;
			// Mirroring the fractions as 1 − x flips the mark across the rectangle: 0 becomes 1
			// and −0.333 becomes 1.333. Key points are left alone since the rectangle is
			// symmetric.
			for (int i = 0; i < markScaleX.Length; i++) markScaleX[i] = 1 - markScaleX[i];
			ClearAndSetControlPoints();
			RedrawGeometry();
		}

		public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
			if (hasMark) {
				Sytazo.Storage.Standard.PresetGeometry presetGeometry = new Sytazo.Storage.Standard.PresetGeometry() {
					GeometryType = ShapeType.ToString()
				};
				presetGeometry.Adjusts = new System.Collections.Generic.List<AdjustSaveInfo> {
					new AdjustSaveInfo {
						Id = "0",
						ScaleX = markScaleX[0],
						ScaleY = markScaleY[0]
					},
					new AdjustSaveInfo {
						Id = "1",
						ScaleX = markScaleX[1],
						ScaleY = markScaleY[1]
					},
					new AdjustSaveInfo {
						Id = "2",
						ScaleX = markScaleX[2],
						ScaleY = markScaleY[2]
					}
				};
				return presetGeometry;
			}
			return base.GetGeometrySaveInfo();
		}

		public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
			// The fractions are restored only when HasMark is already set, and the base restore
			// runs in every case.
			if (hasMark) {
				var adjusts = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry)?.Adjusts;
				if (adjusts == null) return;
				if (adjusts.Count > 0) {
					markScaleX[0] = adjusts[0].ScaleX;
					markScaleY[0] = adjusts[0].ScaleY;
				}
				if (adjusts.Count > 1) {
					markScaleX[1] = adjusts[1].ScaleX;
					markScaleY[1] = adjusts[1].ScaleY;
				}
				if (adjusts.Count > 2) {
					markScaleX[2] = adjusts[2].ScaleX;
					markScaleY[2] = adjusts[2].ScaleY;
				}
			}
			base.SetGeometrySaveInfo(saveInfo);
		}
	}
}
