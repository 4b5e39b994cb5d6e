/*
 * Passes finished wet strokes from the stroke thread to the drying side through two lists that
 * share one lock. AddRawStroke wraps each stroke's info in a StrokeSynchronizer, which captures
 * its points and wet visuals, and puts it on the collected list. BeginDry hands the collected
 * strokes to the caller and moves them onto the drying list. EndDry then takes everything on the
 * drying list, schedules removal of each stroke's wet visuals and calls the canvas cleanup.
 * Strokes added after a BeginDry wait for the next BeginDry. If BeginDry runs twice before EndDry,
 * both batches are removed by that one EndDry.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Paint.Inks.Visual_;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 把笔迹线程里写完的湿笔迹交给主线程变成干笔迹：
    /// 写完的笔迹先排队，<see cref="BeginDry"/> 取出排队的笔迹，调用方据此生成墨迹元素，
    /// <see cref="EndDry"/> 再把这些笔迹的湿笔迹从画布上移除
    /// </summary>
    public class InkSynchronizer : IInkSynchronizer
    {
        /// <summary>
        /// Guards both lists. Each list is swapped for a new one instead of being cleared, so a
        /// list already handed out is never changed again by this class.
        /// </summary>
        private readonly object _locker = new object();
        private readonly InkCanvas _inkCanvas;
        private List<StrokeSynchronizer> _collectedStrokes = new List<StrokeSynchronizer>();
        private List<StrokeSynchronizer> _dryingStrokes = new List<StrokeSynchronizer>();

        internal InkSynchronizer(InkCanvas inkCanvas)
        {
            _inkCanvas = inkCanvas;
        }

        /// <summary>
        /// 在笔迹所在的线程调用，此时笔迹的全部点都已画出
        /// </summary>
        void IInkSynchronizer.AddRawStroke(DynamicRenderer.StrokeInfo strokeInfo)
        {
            // The point collection is built before the lock is taken, so the lock is held only for
            // the Add.
            var strokeSynchronizer = new StrokeSynchronizer(strokeInfo);
            lock (_locker)
            {
                _collectedStrokes.Add(strokeSynchronizer);
            }
        }

        /// <summary>
        /// 取出所有待干燥的笔迹，同一笔迹只会被取出一次
        /// </summary>
        public IReadOnlyList<StrokeSynchronizer> BeginDry()
        {
            List<StrokeSynchronizer> strokes;
            lock (_locker)
            {
                strokes = _collectedStrokes;
                _collectedStrokes = new List<StrokeSynchronizer>();
                // The drying list accumulates across calls. Its entries are only released by
                // EndDry.
                _dryingStrokes.AddRange(strokes);
            }

            return strokes;
        }

        /// <summary>
        /// 干燥完成：移除已取出的笔迹的湿笔迹
        /// </summary>
        public void EndDry()
        {
            List<StrokeSynchronizer> strokes;
            lock (_locker)
            {
                strokes = _dryingStrokes;
                _dryingStrokes = new List<StrokeSynchronizer>();
            }

            // This loop runs outside the lock. Each RemoveWetStroke only posts work and returns
            // without waiting.
            foreach (StrokeSynchronizer stroke in strokes)
            {
                stroke.RemoveWetStroke();
            }

            _inkCanvas.RemoveDryingDrawingVisuals();
        }

        /// <summary>
        /// 一笔写完的湿笔迹
        /// </summary>
        public class StrokeSynchronizer
        {
            private readonly ContainerVisual _containerVisual;
            private readonly List<DrawingVisual> _wetVisuals;

            internal StrokeSynchronizer(DynamicRenderer.StrokeInfo strokeInfo)
            {
                DynamicRenderer.InkRenderInfo inkRenderInfo = strokeInfo.InkRenderInfo;
                StylusDeviceId = strokeInfo.StylusDeviceId;
                DrawingAttributes = strokeInfo.DrawingAttributes;
                LostCapture = strokeInfo.LostCapture;
                // Captures the points at construction, so the dry stroke is built from a fixed
                // collection.
                StylusPointCollection = CollectStylusPoints(inkRenderInfo);
                _containerVisual = inkRenderInfo.ContainerVisual;
                _wetVisuals = InkRenderVisual.GetInkRenderDryingDrawVisual(inkRenderInfo);
            }

            public int StylusDeviceId { get; }

            public DrawingAttributes DrawingAttributes { get; }

            /// <summary>
            /// 笔迹画出的全部点：各分段首尾相接的点只取一次，再接上笔尖剩下的点
            /// </summary>
            public StylusPointCollection StylusPointCollection { get; }

            /// <summary>
            /// 笔迹是因为离开或失去捕获而结束的，不是抬起
            /// </summary>
            public bool LostCapture { get; }

            internal void RemoveWetStroke()
            {
                // The visuals belong to the container's dispatcher thread, so removal is posted
                // there at Background priority, behind any pending work of higher priority.
                ContainerVisual containerVisual = _containerVisual;
                List<DrawingVisual> wetVisuals = _wetVisuals;
                containerVisual.Dispatcher.InvokeAsync(() =>
                {
                    foreach (DrawingVisual visual in wetVisuals)
                    {
                        containerVisual.Children.Remove(visual);
                    }
                }, DispatcherPriority.Background);
            }

            /// <summary>
            /// Example: segments [A,B,C] and [C,D] with tip [D,E] give A,B,C,D,E. With no segments
            /// and no tip, the result is an empty collection.
            /// </summary>
            private static StylusPointCollection CollectStylusPoints(DynamicRenderer.InkRenderInfo inkRenderInfo)
            {
                StylusPointCollection points = null;
                // Each segment starts with the point that ended the one before it, and the tip
                // starts with the point that ended the last segment.
                foreach (Visual_.StrokeVisual strokeVisual in inkRenderInfo.StrokeVisualList.StrokeVisuals)
                {
                    points = Append(points, strokeVisual.Stroke?.StylusPoints);
                }

                points = Append(points, inkRenderInfo.StrokeTipBuilder?.StrokeTipCollection);
                return points ?? new StylusPointCollection();
            }

            /// <summary>
            /// The first non-empty segment is cloned, so later Adds never change a stroke's own
            /// points. Each later segment drops its index 0, so a one-point segment adds nothing.
            /// </summary>
            private static StylusPointCollection Append(StylusPointCollection points, StylusPointCollection segment)
            {
                if (segment == null || segment.Count == 0)
                {
                    return points;
                }

                if (points == null)
                {
                    return segment.Clone();
                }

                for (int i = 1; i < segment.Count; i++)
                {
                    points.Add(segment[i]);
                }

                return points;
            }
        }
    }
}
