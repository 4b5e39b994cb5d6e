/*
 * A hard-pen stroke built from several segment strokes: the constructors either merge the
 * segments' points into one collection or take another point set, and keep the segments in
 * Strokes. DrawCore paints the segments one by one on its first run and then clears them, so every
 * later draw goes through the base class with the merged points. Save info is tagged
 * "CombinedStroke", the key Ink uses to recreate this type on load, and also carries the
 * FitToCurve flag and the stylus tip matrix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Storage.Standard;
using Matrix = System.Windows.Media.Matrix;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     组合笔迹。
    /// </summary>
    public class CombinedStroke : HardPenStroke
    {
        internal CombinedStroke()
        {
        }

        /// <summary>
        /// The base receives the concatenated points with the given color and width. The whole
        /// DrawingAttributes object is then assigned, so other settings such as FitToCurve or the
        /// tip transform are kept too.
        /// </summary>
        public CombinedStroke(IList<Stroke> splittedStrokes, DrawingAttributes drawingAttributes) : base(Merge(splittedStrokes), drawingAttributes.Color, drawingAttributes.Width)
        {
            DrawingAttributes = drawingAttributes;
            Strokes = splittedStrokes;
        }

        /// <summary>
        ///     构造组合笔迹。
        /// </summary>
        /// <param name="stroke">笔迹</param>
        /// <param name="splittedStrokes">打断后的分段笔迹</param>
        public CombinedStroke(Stroke stroke, IEnumerable<Stroke> splittedStrokes) : base(stroke.StylusPoints, stroke.DrawingAttributes.Color, stroke.DrawingAttributes.Width)
        {
            // ToArray enumerates the passed sequence once, here, rather than on every draw.
            Strokes = splittedStrokes.ToArray();
        }

        /// <summary>
        /// Takes the first segment's DrawingAttributes, so an empty list makes First throw.
        /// </summary>
        public CombinedStroke(IList<Stroke> splittedStrokes) : this(splittedStrokes, DefaultDrawingAttributes(splittedStrokes))
        {
        }

        public CombinedStroke(StylusPointCollection stylusPointCollection, DrawingAttributes drawingAttributes) : base(stylusPointCollection, drawingAttributes.Color, drawingAttributes.Width)
        {
        }

        /// <summary>
        ///     获取打断后的分段笔迹。
        /// </summary>
        public IEnumerable<Stroke> Strokes { get; private set; }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (Strokes == null)
            {
                base.DrawCore(drawingContext, DrawingAttributes);
            }
            else
            {
                foreach (var stroke in Strokes)
                {
                    stroke.Draw(drawingContext);
                }

                // Once cleared, later draws take the base path with the merged points.
                Strokes = null;
            }
        }

        public override HardPenInkSaveInfo GetSaveInfo()
        {
            var saveInfo = base.GetSaveInfo();
            saveInfo.SetType("CombinedStroke");
            saveInfo.FitToCurve = DrawingAttributes.FitToCurve;
            saveInfo.StylusTipTransform = (Sytazo.Storage.Standard.Matrix) DrawingAttributes.StylusTipTransform;
            return saveInfo;
        }

        public override void SetSaveInfo(HardPenInkSaveInfo saveInfo)
        {
            base.SetSaveInfo(saveInfo);
            DrawingAttributes.FitToCurve = saveInfo.FitToCurve;
            DrawingAttributes.StylusTipTransform = (Matrix) saveInfo.StylusTipTransform;
        }

        private static StylusPointCollection Merge(IEnumerable<Stroke> strokes)
        {
            return new StylusPointCollection(strokes.SelectMany(x => x.StylusPoints));
        }

        private static DrawingAttributes DefaultDrawingAttributes(IEnumerable<Stroke> strokes)
        {
            var first = strokes.First();
            return first.DrawingAttributes;
        }
    }
}
