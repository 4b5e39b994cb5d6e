/*
 * Holds a stroke made of several separately drawn parts, each with its own attributes, while
 * presenting itself as one HardPenStroke whose points are all the parts' points joined in order.
 * DrawCore draws each part with its own attributes once, then drops the parts. Every later draw
 * renders the joined points with this stroke's own DrawingAttributes. Saving and loading add the
 * smoothing flag and the stylus tip transform to what the base class stores.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Inks.Storage;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 包含多个笔迹，用以提供笔迹有多个不同的 颜色/粗细 属性
    /// </summary>
    public class CombinedStroke : HardPenStroke
    {
        internal CombinedStroke()
        {
        }

        /// <summary>
        /// 使用分割好的笔画和绘制属性创建实例。
        /// </summary>
        /// <param name="splittedStrokes">分割好的笔迹集合。</param>
        /// <param name="drawingAttributes">绘制属性。</param>
        public CombinedStroke(IList<Stroke> splittedStrokes, DrawingAttributes drawingAttributes)
            : base(Merge(splittedStrokes), drawingAttributes.Color, drawingAttributes.Width)
        {
            // The base constructor only receives color and width, so the full attributes object is
            // assigned here to carry the other settings, such as FitToCurve.
            DrawingAttributes = drawingAttributes;
            // The caller's list is kept as is, not copied, unlike the constructor below, which
            // takes a snapshot with ToArray.
            Strokes = splittedStrokes;
        }

        /// <summary>
        /// 使用某个笔迹参数和分割好的笔迹集合创建实例。
        /// </summary>
        /// <param name="stroke">笔迹参数。</param>
        /// <param name="splittedStrokes">分割好的笔迹集合。</param>
        public CombinedStroke(Stroke stroke, IEnumerable<Stroke> splittedStrokes)
            : base(stroke.StylusPoints, stroke.DrawingAttributes.Color, stroke.DrawingAttributes.Width)
        {
            // Only the given stroke's points, color and width are kept; its other drawing
            // attributes, such as FitToCurve, are not passed on.
            Strokes = splittedStrokes.ToArray();
        }

        /// <summary>
        /// 使用分割好的笔迹集合创建实例。
        /// </summary>
        /// <param name="splittedStrokes">分割好的笔迹集合。</param>
        public CombinedStroke(IList<Stroke> splittedStrokes)
            : this(splittedStrokes, DefaultDrawingAttributes(splittedStrokes))
        {
        }

        /// <summary>
        /// No parts are stored here, so Strokes stays null and every draw renders the points
        /// directly.
        /// </summary>
        public CombinedStroke(StylusPointCollection stylusPointCollection, DrawingAttributes drawingAttributes)
            : base(stylusPointCollection, drawingAttributes.Color, drawingAttributes.Width)
        {
            DrawingAttributes = drawingAttributes;
        }

        /// <summary>
        /// 获取分割好的笔迹集合。
        /// </summary>
        public IEnumerable<Stroke> Strokes { get; private set; }

        /// <summary>
        /// 在指定的 DrawingContext 上呈现当前笔划。
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="drawingAttributes">用于绘图的 DrawingAttributes 对象。</param>
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            // Strokes is null either because no parts were given or because the first draw has
            // already happened.
            if (Strokes == null)
            {
                // Uses this stroke's own attributes, not the argument passed in.
                base.DrawCore(drawingContext, this.DrawingAttributes);
                return;
            }

            // Each part draws with its own DrawingAttributes, so parts with different colors or
            // widths keep them on this draw.
            foreach (var stroke in Strokes)
            {
                stroke.Draw(drawingContext);
            }

            // From now on, redraws go through the branch above: they use the joined points and
            // this stroke's single color and width, not the per-part attributes.
            Strokes = null;
        }

        public override HardPenInkSaveInfo GetSaveInfo()
        {
            var beforeResult = base.GetSaveInfo();
            beforeResult.SetType(nameof(CombinedStroke));
            beforeResult.FitToCurve = DrawingAttributes.FitToCurve; //是否光滑
            beforeResult.StylusTipTransform = (Sytazo.Storage.Standard.Matrix)DrawingAttributes.StylusTipTransform; //可选的转换，笔尖相对于墨迹点位置的偏移和形状
            return beforeResult;
        }

        public override void SetSaveInfo(HardPenInkSaveInfo saveInfo)
        {
            // The base restores the common fields first, and then the two extra values are written
            // onto the attributes it left in place.
            base.SetSaveInfo(saveInfo);
            DrawingAttributes.FitToCurve = saveInfo.FitToCurve;
            DrawingAttributes.StylusTipTransform = (Matrix)saveInfo.StylusTipTransform;
        }

        #region 内部实现

        private static StylusPointCollection Merge(IEnumerable<Stroke> strokes)
        {
            // Points are concatenated in part order; for example, parts with 3 and 4 points give 7
            // points, first part first.
            return new StylusPointCollection(strokes.SelectMany(x => x.StylusPoints));
        }

        private static DrawingAttributes DefaultDrawingAttributes(IEnumerable<Stroke> strokes)
        {
            // First throws InvalidOperationException on an empty list. The returned object is the
            // first part's own attributes instance, so later edits to it also change that part.
            return strokes.First().DrawingAttributes;
        }
        #endregion
    }
}
