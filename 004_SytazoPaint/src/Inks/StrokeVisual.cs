/*
 * A drawing visual that owns one stroke: points are added or synced into it, and Redraw replaces
 * the visual's content with the stroke's current rendering.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 笔迹可视效果.
    /// </summary>
    public class StrokeVisual : DrawingVisual
    {
        public Stroke Stroke;

        private readonly DrawingAttributes _drawingAttributes;

        public StrokeVisual() : this(new DrawingAttributes())
        {
        }

        public StrokeVisual(DrawingAttributes drawingAttributes)
        {
            _drawingAttributes = drawingAttributes;
        }

        /// <summary>
        /// 获取点的个数.
        /// </summary>
        public int PointCount
        {
            get { return Stroke?.StylusPoints.Count ?? 0; }
        }

        /// <summary>
        /// 添加点.
        /// </summary>
        /// <param name="point"></param>
        public void Add(StylusPoint point)
        {
            if (Stroke == null)
            {
                // The first point creates the stroke with the attributes passed at construction.
                Stroke = new Stroke(new StylusPointCollection {point}) { DrawingAttributes = _drawingAttributes };
            }
            else
            {
                Stroke.StylusPoints.Add(point);
            }
        }

        public void SyncPoints(Stroke stroke, int count, int offset = 0)
        {
            // Copies from the ends backward until either stroke runs out, skipping the source's
            // last offset points. A 3-point visual and a 10-point source with offset 0 take source
            // points 7, 8 and 9.
            for (int i = 1; Stroke.StylusPoints.Count - i >= 0 && stroke.StylusPoints.Count - i - offset >= 0; ++i)
                Stroke.StylusPoints[Stroke.StylusPoints.Count - i] = stroke.StylusPoints[stroke.StylusPoints.Count - i - offset];
        }

        /// <summary>
        /// 绘制.
        /// </summary>
        public void Redraw()
        {
            // Needs a stroke, from Add or from the field, before it is called.
            using (var dc = RenderOpen())
            {
                Stroke.Draw(dc);
            }
        }
    }
}
