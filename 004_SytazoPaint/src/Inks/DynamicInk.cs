/*
 * An adorner that shows a stroke while it is being drawn: subclasses receive points through
 * OnAppendPoint and render them as child visuals kept in a private VisualCollection. Callers feed
 * points with AppendPoints or AppendInkPoint, the shown subclasses also record each point in
 * Points, and AsStatic turns the finished ink into an Element for the slide. The constructor fixes
 * the DrawingAttributes and builds a frozen round-capped pen from its color and width, so these
 * settings must be chosen before construction.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     一个动态笔迹视觉效果类。
    /// </summary>
    public abstract class DynamicInk : Adorner
    {
        /// <summary>
        /// Holds the child visuals. Parenting it to this adorner, together with the two
        /// visual-child overrides below, is what lets WPF render them.
        /// </summary>
        private readonly VisualCollection _visualCollection;

        /// <summary>
        /// Implementations convert the collected points into a static Element; the pen modes add
        /// that result to the slide.
        /// </summary>
        public abstract Element AsStatic();

        protected DynamicInk(UIElement adornedElement, BoardState state) : this(adornedElement, CreateDrawingAttributes(state))
        {
        }

        public bool IsLocalInk { get; set; } = true;

        /// <summary>
        ///     创建一个动态笔迹实例。
        /// </summary>
        /// <param name="adornedElement"></param>
        protected DynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes) : base(adornedElement)
        {
            CreatedTime = DateTime.Now;
            Points = new StylusPointCollection();
            _visualCollection = new VisualCollection(this);
            DrawingAttributes = drawingAttributes;
            var brush = new SolidColorBrush(DrawingAttributes.Color);
            // Freezing the brush and then the pen makes them immutable, so WPF can render them
            // without tracking changes.
            brush.Freeze();
            DrawingPen = new Pen(brush, DrawingAttributes.Width)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            DrawingPen.Freeze();
        }

        /// <summary>
        ///     添加绘制点。
        /// </summary>
        /// <param name="point">点</param>
        /// <param name="isLastPoint">是否为最后一个点</param>
        protected virtual void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
        }

        /// <summary>
        ///     添加视觉图形。
        /// </summary>
        /// <param name="visual">要添加的视觉图形</param>
        protected void AddVisual(Visual visual)
        {
            _visualCollection.Add(visual);
        }

        /// <summary>
        ///     移除之前添加的视觉图形。
        /// </summary>
        /// <param name="visual">之前添加的视觉图形</param>
        protected void RemoveVisual(Visual visual)
        {
            // Removing a visual that was never added is ignored.
            if (_visualCollection.Contains(visual))
            {
                _visualCollection.Remove(visual);
            }
        }

        protected void ClearVisual()
        {
            _visualCollection.Clear();
        }

        /// <summary>
        ///     获取或设置用于画笔的画笔。
        /// </summary>
        protected Pen DrawingPen { get; set; }

        /// <summary>
        ///     获取笔迹的点集（仅包含添加后的，不包含 DynamicInk 复制后的）。
        /// </summary>
        protected StylusPointCollection Points { get; }

        public DateTime CreatedTime { get; private set; }

        public DrawingAttributes DrawingAttributes { get; }

        public virtual StylusPointCollection GetPoints()
        {
            return Points;
        }

        /// <summary>
        ///     添加一个或多个绘图点。
        /// </summary>
        public void AppendPoints(StylusPoint[] points)
        {
            // An empty array makes no call. Only the last element is flagged as last, so
            // subclasses that redraw on the last point redraw once per batch. Each point is
            // rebuilt from X, Y and PressureFactor alone, dropping any other stylus properties.
            for (var i = 0; i < points.Length; ++i)
            {
                var point = points[i];
                OnAppendPoint(new StylusPoint(point.X, point.Y, point.PressureFactor), i == points.Length - 1);
            }
        }

        /// <summary>
        ///     添加一个绘图点，并将点作为最后一点添加。
        /// </summary>
        /// <param name="point">笔的位置</param>
        public void AppendInkPoint(StylusPoint point)
        {
            OnAppendPoint(point, true);
        }

        /// <summary>
        ///     获取或设置是否启用贝塞尔曲线插值。
        /// </summary>
        public bool IsBezierInterpolationEnabled { get; set; }

        public string DeviceId { get; set; }

        public string InkId { get; set; }

        public Ink Ink { get; set; }
        public string ClientID { get; set; }
        /// <summary>
        /// Layout is skipped: both passes return the current RenderSize.
        /// </summary>
        protected sealed override Size ArrangeOverride(Size finalSize)
        {
            return RenderSize;
        }

        protected sealed override Size MeasureOverride(Size availableSize)
        {
            return RenderSize;
        }

        protected sealed override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }

        protected sealed override int VisualChildrenCount => _visualCollection.Count;

        public bool IsPostOptimizationEnabled { get; set; }

        protected static DrawingAttributes CreateDrawingAttributes(BoardState state)
        {
            // Width and height both take the board's thickness, so the tip has equal sides.
            return new DrawingAttributes
            {
                Color = state.InkColor,

                Width = state.InkThickness,
                Height = state.InkThickness
            };
        }
    }
}
