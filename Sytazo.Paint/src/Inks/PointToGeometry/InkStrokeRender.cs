/*
 * Turns a point collection into one filled shape. InkStrokeNodeIterator builds the nodes from the
 * points, the drawing attributes and the optional settings. Each node then appends its outline to
 * a single StreamGeometry, which is frozen and drawn with the brush and no pen. In debug mode,
 * which the argument or the settings flag can turn on, a small red dot is then drawn at each
 * node's position. A null or empty point collection draws nothing.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks.PointToGeometry
{
    /// <summary>
    /// 用 <see cref="InkStrokeNodeIterator"/> 把点集合画成笔迹，压感经 <see cref="InkStrokeRenderSettings"/> 的转换器换算
    /// </summary>
    public class InkStrokeRender
    {
        /// <summary>
        /// 调试时在每个点上画出的标记大小
        /// </summary>
        private const double DebugFeedbackSize = 2;

        /// <summary>
        /// One frozen brush is shared by all instances. Frozen WPF brushes are immutable and can be
        /// used from any thread.
        /// </summary>
        private static readonly Brush DebugBrush = CreateDebugBrush();

        public InkStrokeRender([CanBeNull] InkStrokeRenderSettings settings)
        {
            Settings = settings;
        }

        [CanBeNull]
        public InkStrokeRenderSettings Settings { get; }

        /// <summary>
        /// 画出笔迹；调试模式下再在每个点上画一个标记
        /// </summary>
        public void RenderInk(DrawingContext drawingContext, StylusPointCollection stylusPoints,
            DrawingAttributes drawingAttributes, Brush brush, bool isDebugMode = false)
        {
            if (stylusPoints == null || stylusPoints.Count == 0)
            {
                return;
            }

            var iterator = new InkStrokeNodeIterator(stylusPoints, drawingAttributes, Settings);
            // Nonzero fill makes the overlapping node shapes fill as one solid area instead of
            // cancelling where they overlap.
            var geometry = new StreamGeometry { FillRule = FillRule.Nonzero };
            using (StreamGeometryContext context = geometry.Open())
            {
                for (int i = 0; i < iterator.Count; i++)
                {
                    iterator[i].AddToGeometry(context);
                }
            }

            // Freezing makes the geometry immutable before it is handed to the drawing context.
            geometry.Freeze();
            drawingContext.DrawGeometry(brush, null, geometry);

            // When Settings is null, only the isDebugMode argument can turn the markers on.
            if (isDebugMode || Settings?.IsInDebugMode == true)
            {
                RenderDebugInfo(new InkStrokeRenderDebugInfo(drawingContext, DebugFeedbackSize), iterator);
            }
        }

        private static void RenderDebugInfo(InkStrokeRenderDebugInfo debugInfo, InkStrokeNodeIterator iterator)
        {
            for (int i = 0; i < iterator.Count; i++)
            {
                // Both radii are DebugFeedbackSize, so each marker is a 4-unit-wide dot centred on
                // the node.
                debugInfo.DebugDrawingContext.DrawEllipse(DebugBrush, null, iterator[i].Position,
                    debugInfo.FeedbackSize, debugInfo.FeedbackSize);
            }
        }

        private static Brush CreateDebugBrush()
        {
            var brush = new SolidColorBrush(Colors.Red);
            brush.Freeze();
            return brush;
        }
    }
}
