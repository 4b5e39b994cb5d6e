/*
 * Base for effect drawers that render a run of text characters into one DrawingVisual. A caller
 * sets the shared state with SetDataInfo, which also creates a fresh DrawingVisual, and then calls
 * DrawEffect. Subclasses read the protected properties and use GetGeometryGroup or
 * GetUnderlinePoint as helpers.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render
{
	internal abstract class DrawerBase
	{
		internal abstract void DrawEffect(DrawType drawType = DrawType.TextChar);

		protected ArrangingType ArrangingType { get; set; }

		internal DrawingVisual DrawingVisual { get; private set; }

		protected List<TextCharVisual> TextCharVisuals { get; set; }

		protected double BaseLine { get; set; }

		protected UnderlineRenderData UnderlineRenderData { get; set; }

		protected ITextEffectArgs EffectArgs { get; set; }

		/// <summary>
		/// Rebuilds outline geometry for characters that carry glyph data, places it with each
		/// visual's Matrix and stores it in TextGeometry. Characters without glyph data keep the
		/// TextGeometry they already have, and a frozen built geometry is not stored.
		/// </summary>
		protected GeometryGroup GetGeometryGroup()
		{
			foreach (var visual in TextCharVisuals)
			{
				if (visual.GlyphData != null)
				{
					var geometry = visual.GlyphData.GlyphRun.BuildGeometry();
					if (!geometry.IsFrozen)
					{
						geometry.Transform = new MatrixTransform(visual.Matrix);
						visual.TextGeometry = geometry;
					}
				}
			}

			return GetGeometryGroupCore();
		}

		protected virtual GeometryGroup GetGeometryGroupCore()
		{
			var drawingGroup = new GeometryGroup();
			foreach (var textCharVisual in TextCharVisuals)
			{
				drawingGroup.Children.Add(textCharVisual.TextGeometry);
			}
			return drawingGroup;
		}

		/// <summary>
		/// Returns a horizontal line across the underline width at the underline's vertical middle,
		/// measured from the first character's top. Example: Y=30, Height=2 and a first Top of 10
		/// give (0,21) to (Width,21). TextCharVisuals must not be empty, or First throws.
		/// </summary>
		protected (Point, Point) GetUnderlinePoint()
		{
			var firRect = TextCharVisuals.First().Bounds;
			var offset = this.UnderlineRenderData.UnderlineBounds.Height / 2;
			Point left = new Point(0,
								   this.UnderlineRenderData.UnderlineBounds.Y - firRect.Top + offset),
				right = new Point(this.UnderlineRenderData.UnderlineBounds.Width,
								  this.UnderlineRenderData.UnderlineBounds.Y - firRect.Top + offset);
			return (left, right);
		}

		/// <summary>
		/// Must run before each DrawEffect. Because it creates a new DrawingVisual every time, a
		/// visual handed out earlier stays with whoever took it.
		/// </summary>
		internal void SetDataInfo(ITextEffectArgs textEffectArgs, List<TextCharVisual> textCharVisuals, double baseLine,
								UnderlineRenderData underlineRenderData, ArrangingType arrangingType = ArrangingType.Horizontal)
		{
			EffectArgs = textEffectArgs;
			TextCharVisuals = textCharVisuals;
			BaseLine = baseLine;
			UnderlineRenderData = underlineRenderData;
			DrawingVisual = new DrawingVisual();
			ArrangingType = arrangingType;
		}
	}
}
