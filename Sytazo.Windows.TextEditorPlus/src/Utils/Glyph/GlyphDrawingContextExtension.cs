/*
 * Draws text character visuals onto a WPF DrawingContext as glyph runs. DrawingTextCharVisuals
 * draws each character separately, using either its full matrix or a pixel-snapped run at a
 * translated origin. TryDrawingTextLineVisuals instead merges a whole line into one run. It does
 * so only when every character is a plain translated TextCharVisual with the same font size,
 * typeface and brush; otherwise it returns false and draws nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils.Glyph {
    internal static class GlyphDrawingContextExtension {
        /// <summary>
        /// A non-null brush overrides each visual's own Foreground; visuals without glyph data are
        /// skipped.
        /// </summary>
        public static void DrawingTextCharVisuals(this DrawingContext context,
            IEnumerable<TextCharVisual> textCharVisuals, Brush? brush = default) {
            foreach (var visual in textCharVisuals.Where(visual => visual.GlyphData != null)) {
                var glyphData = visual.GlyphData;
                var matrix = visual.Matrix;
                // Transforming the origin yields the matrix translation: for matrix (1, 0, 0, 1,
                // 12, 30), startPosition is (12, 30).
                var startPosition = new Point() * matrix;
                // Dropping the offsets leaves only the scale, rotation and skew part, so
                // IsIdentity is true exactly when the matrix is a pure translation.
                Matrix cutMatrix = new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, 0, 0);
                if (!cutMatrix.IsIdentity) {
                    // Scaled, rotated or skewed characters draw their stored GlyphRun under the
                    // full matrix. The finally block pops the transform even if drawing throws,
                    // which keeps pushes and pops balanced.
                    context.PushTransform(new MatrixTransform(matrix));
                    try {
                        context.DrawGlyphRun(brush ?? visual.Foreground, glyphData.GlyphRun);
                    }
                    finally {
                        context.Pop();
                    }
                }
                else {
                    // For a pure translation, a new run is built at the translated origin, with
                    // guidelines at that point so WPF snaps the glyph to device pixels.
                    var guidelineSet = new GuidelineSet();
                    guidelineSet.GuidelinesX.Add(startPosition.X);
                    guidelineSet.GuidelinesY.Add(startPosition.Y);
                    context.PushGuidelineSet(guidelineSet);
                    var glyphRun = GlyphRunCreator.BuildSingleGlyphRun(glyphData.GlyphInfo, glyphData.FontSize,
                        startPosition);
                    context.DrawGlyphRun(brush ?? visual.Foreground, glyphRun);
                    context.Pop();
                }
            }
        }

        /// <summary>
        /// Every check runs while the arrays are filled, before anything is pushed onto the
        /// context, so a false result leaves the context untouched.
        /// </summary>
        public static bool TryDrawingTextLineVisuals(this DrawingContext drawingContext,
            List<ICharVisual> charVisuals) {
            // These arrays are filled in step with charVisuals. Any mismatch returns early, so
            // they are used only when every slot has been filled.
            ushort[] glyphIndexes = new ushort[charVisuals.Count];
            char[] unicodeCharacters = new char[charVisuals.Count];
            Point startPosition = new Point();
            double fontSize = 0;
            Brush? foreground = null;
            GlyphTypeface? glyphTypeface = null;
            for (var i = 0; i < charVisuals.Count; i++) {
                if (charVisuals[i] is TextCharVisual visual) {
                    var glyphData = visual.GlyphData;
                    if (glyphData == null) {
                        return false;
                    }

                    var matrix = visual.Matrix;
                    Matrix cutMatrix = new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, 0, 0);
                    if (!cutMatrix.IsIdentity) {
                        return false;
                    }

                    // The first character alone supplies the origin, font size, typeface and brush
                    // for the whole run. Later characters must match these values.
                    if (i == 0) {
                        startPosition = new Point() * matrix;
                        fontSize = glyphData.FontSize;
                        glyphTypeface = glyphData.GlyphInfo.RenderGlyphTypeface;
                        foreground = visual.Foreground;
                    }
                    else if (glyphData.FontSize != fontSize ||
                             !Equals(glyphData.GlyphInfo.RenderGlyphTypeface, glyphTypeface) ||
                             !Equals(visual.Foreground, foreground)) {
                        return false;
                    }

                    glyphIndexes[i] = glyphData.GlyphInfo.GlyphIndex;
                    unicodeCharacters[i] = glyphData.GlyphInfo.UnicodeChar;
                }
                else {
                    // A visual of any other ICharVisual type also rules out the merged run.
                    return false;
                }
            }

            // Only the first character's origin is passed; the translations of later characters
            // are never read, so their layout is left to BuildLineGlyphRun.
            var glyphRun = GlyphRunCreator.BuildLineGlyphRun(glyphIndexes, glyphTypeface!, fontSize,
                startPosition, unicodeCharacters);
            // Guidelines at the run's origin snap the whole line as one unit.
            var guidelineSet = new GuidelineSet();
            guidelineSet.GuidelinesX.Add(startPosition.X);
            guidelineSet.GuidelinesY.Add(startPosition.Y);
            drawingContext.PushGuidelineSet(guidelineSet);
            drawingContext.DrawGlyphRun(foreground, glyphRun);
            drawingContext.Pop();
            return true;
        }
    }
}
