/*
 * Draws a fill effect with the FillEffectArgs brush, either over the characters' text or along the
 * underline, into the drawer's DrawingVisual, and then applies the args' opacity to that visual.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;

namespace Sytazo.Windows.TextEditorPlus.Render
{
	class FillDrawer : DrawerBase
	{
		internal override void DrawEffect(DrawType drawType = DrawType.TextChar)
		{
			// Any other args type throws, so this drawer only works when paired with
			// FillEffectArgs.
			if (!(EffectArgs is FillEffectArgs fillArgs))
			{
				throw new System.ArgumentNullException();
			}

			var drawingContext = this.DrawingVisual.RenderOpen ();

			switch (drawType)
			{
				case DrawType.TextChar:
					// If any character lacks glyph data, all characters go through the combined
					// geometry. Glyph runs are drawn directly only when every character has glyph
					// data.
					if (TextCharVisuals.Any (visual => visual.GlyphData == null)) {
						var geometryGroup = GetGeometryGroup();
						drawingContext.DrawGeometry(fillArgs.FillBrush, null, geometryGroup);
					} else {
						drawingContext.DrawingTextCharVisuals (TextCharVisuals, fillArgs.FillBrush);
					}
					break;

				case DrawType.Underline:
					DrawUnderline(fillArgs, drawingContext);
					break;
			}

			// Other DrawType values draw nothing, but the context is still closed so that the
			// visual's content is committed.
			drawingContext.Close();

			DrawingVisual.Opacity = fillArgs.Opacity;
		}

		private void DrawUnderline(FillEffectArgs fillArgs, DrawingContext drawingContext)
		{
			var (left, right) = GetUnderlinePoint();
			drawingContext.DrawLine(new Pen(fillArgs.FillBrush, this.UnderlineRenderData.UnderlineBounds.Height) { DashStyle = this.UnderlineRenderData.DashStyle }, left, right);
		}
	}
}
