/*
 * Coordinates a list of aligners that snap moving bounds or points to other elements on a slide,
 * and shows the resulting guides through an adorner. An engine is attached to a Board through an
 * inheriting attached property. A slide with no engine resolves to the shared Empty engine.
 * Prepair stores the slide, derives the threshold and hands the static and operating elements to
 * each aligner, and the Draw methods later use that stored slide. Align overloads keep, per axis,
 * the first aligned result in aligner order and attach an apply function that offsets the source;
 * Draw overloads instead merge the data of every aligner and pass it to the adorner, whose
 * rendering picks a presenter per data type.
 */
namespace Sytazo.Paint
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Sytazo.Diagnostics.Annotations;

    public class AlignmentEngine
    {
        /// <summary>
        /// The Inherits option lets descendants of the element holding the engine read the same
        /// instance through GetAlignmentEngine, which Get(Slide) relies on.
        /// </summary>
        public static readonly DependencyProperty AlignmentEngineProperty =
            DependencyProperty.RegisterAttached("AlignmentEngine", typeof(AlignmentEngine), typeof(AlignmentEngine), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Shared engine with no aligners, so its Align calls give unaligned results and its Draw
        /// calls merge no aligner data.
        /// </summary>
        public static AlignmentEngine Empty { get; }

        static AlignmentEngine()
        {
            Empty = new AlignmentEngine();
            Empty.Aligners.Clear();
        }

        public AlignmentEngine()
        {
            Aligners = new List<AlignerBase>();
            Presenters = new Dictionary<Type, AlignmentPresenter>();
        }

        /// <summary>
        /// Unions each element's transformed alignment bounds into a local copy; Rect.Empty as the
        /// start is absorbed by the first union, and an empty sequence returns Rect.Empty.
        /// </summary>
        public Rect GetAlignmentBounds(IEnumerable<Element> elements)
        {
            var bounds = Rect.Empty;
            foreach (var element in elements)
            {
                bounds.Union(element.GetTransformedAlignmentBounds());
            }
            return bounds;
        }

        public List<AlignerBase> Aligners { get; }

        /// <summary>
        /// Cache from alignment data type to its presenter, filled in OnRender; a null value
        /// records a type that has no presenter so the attribute lookup is not repeated.
        /// </summary>
        public Dictionary<Type, AlignmentPresenter> Presenters { get; }

        private Slide _slide;

        private AdornerLayer _presenterAdornerLayer;
        private AlignPresenterAdorner _presenterAdorner;

        /// <summary>
        /// Set by Prepair in content units: a setting of 8 with content scale 2 gives 4.
        /// </summary>
        internal double AlignThreshold { get; private set; }

        private static void SetAlignmentEngine(DependencyObject element, AlignmentEngine value)
        {
            element.SetValue(AlignmentEngineProperty, value);
        }

        internal static AlignmentEngine GetAlignmentEngine(DependencyObject element)
        {
            return (AlignmentEngine)element.GetValue(AlignmentEngineProperty);
        }

        /// <summary>
        /// Creates and attaches an engine on first use, so later calls on the same board return
        /// that instance; Get(Slide) never creates one.
        /// </summary>
        public static AlignmentEngine Get(Board board)
        {
            var engine = GetAlignmentEngine(board);
            if (engine == null)
            {
                engine = new AlignmentEngine();
                SetAlignmentEngine(board, engine);
            }
            return engine;
        }

        public static void Set(Board board, AlignmentEngine engine)
        {
            SetAlignmentEngine(board, engine);
        }

        public static AlignmentEngine Get(Slide slide)
        {
            var engine = GetAlignmentEngine(slide);
            return engine ?? Empty;
        }

        /// <summary>
        /// Must run before Draw or DrawAlignResult, since those build the adorner on the slide
        /// stored here.
        /// </summary>
        public void Prepair(Slide slide, IEnumerable<Element> staticElements, IEnumerable<Element> operatingElements)
        {
            _slide = slide;

            // recalculate
            var settings = slide.Settings();
            AlignThreshold = settings.AlignThreshold / Board.GetContentScale(slide);

            // Materializes each sequence once so every aligner enumerates the same elements
            // without re-running a deferred query.
            var statics = staticElements as ICollection<Element> ?? staticElements.ToArray();
            var operatings = operatingElements as ICollection<Element> ?? operatingElements.ToArray();

            foreach (var aligner in Aligners)
            {
                aligner.Prepair(slide, statics, operatings);
            }
        }

        /// <summary>
        /// The align lambda ignores its value argument and uses the captured bounds and point;
        /// apply shifts a point by both offsets.
        /// </summary>
        public AlignResult Align(Rect bounds, Point point)
        {
            return Align(
                point,
                (aligner, value) => aligner.Align(bounds, point),
                (result, value) => new Point(result.Horizontal.Offset + value.X, result.Vertical.Offset + value.Y));
        }

        /// <summary>
        /// 根据给定的边界矩形进行对齐，包括了<see cref="Rect.X"/>与<see cref="Rect.Width"/>， <see cref="Rect.Y"/>与<see cref="Rect.Height"/>是否对齐。
        /// </summary>
        public AlignResult Align(Rect bounds)
        {
            // Apply keeps the captured size: bounds (10,20,30,40) with offsets 2 and -1 become
            // (12,19,30,40).
            return Align(
                bounds,
                (aligner, value) => aligner.Align(bounds),
                (result, value) => new Rect(result.Horizontal.Offset + value.X, result.Vertical.Offset + value.Y, bounds.Width, bounds.Height));
        }

        /// <summary>
        /// Each Align(bounds) already picks per axis by aligner order; this keeps, per axis, the
        /// first bounds in array order that aligned, and its apply keeps the size of the rect
        /// passed in rather than any captured one.
        /// </summary>
        public AlignResult Align(params Rect[] boundsArray)
        {
            SingleAlignResult horizontalResult = null, verticalResult = null;
            foreach (var bounds in boundsArray)
            {
                var result = Align(bounds);

                if (result.Horizontal.IsAligned && horizontalResult == null)
                    horizontalResult = result.Horizontal;

                if (result.Vertical.IsAligned && verticalResult == null)
                    verticalResult = result.Vertical;

                if (horizontalResult != null && verticalResult != null)
                    break;
            }
            horizontalResult = horizontalResult ?? new SingleAlignResult();
            verticalResult = verticalResult ?? new SingleAlignResult();

            var finalResult = new AlignResult(horizontalResult, verticalResult);
            finalResult.SetApplyMethod<Rect>((r, v) => new Rect(r.Horizontal.Offset + v.X, r.Vertical.Offset + v.Y, v.Width, v.Height));
            return finalResult;
        }

        /// <summary>
        /// Aligner order is priority: the first aligner aligned on an axis wins that axis, and the
        /// loop stops once both axes are found; an axis with no match gets a fresh
        /// SingleAlignResult so neither side is null.
        /// </summary>
        private AlignResult Align<T>(T source, Func<AlignerBase, T, AlignResult> align, Func<AlignResult, T, T> apply)
        {
            SingleAlignResult horizontalResult = null, verticalResult = null;

            foreach (var aligner in Aligners)
            {
                var result = align(aligner, source);

                if (result.Horizontal.IsAligned && horizontalResult == null)
                    horizontalResult = result.Horizontal;

                if (result.Vertical.IsAligned && verticalResult == null)
                    verticalResult = result.Vertical;

                if (horizontalResult != null && verticalResult != null)
                    break;
            }

            horizontalResult = horizontalResult ?? new SingleAlignResult();
            verticalResult = verticalResult ?? new SingleAlignResult();

            var finalResult = new AlignResult(horizontalResult, verticalResult);
            finalResult.SetApplyMethod<T>(apply);
            return finalResult;
        }

        protected Slide CurrentSlide { get; private set; }

        /// <summary>
        /// 显示对齐信息。
        /// </summary>
        public void Draw(Rect bounds)
        {
            DrawPrivate(aligner => aligner.Align(bounds), dc => {});
        }

        /// <summary>
        /// 显示对齐信息。
        /// </summary>
        public void Draw(params Rect[] boundsArray)
        {
            // For each aligner, merges the data of every bounds that aligns on an axis into one
            // result per axis, instead of keeping only the first.
            DrawPrivate(aligner =>
            {
                var horizontalResult = new SingleAlignResult();
                var verticalResult = new SingleAlignResult();
                foreach (var bounds in boundsArray)
                {
                    var result = aligner.Align(bounds);
                    if (result.Horizontal.IsAligned)
                        horizontalResult.AlignmentData.Merge(result.Horizontal.AlignmentData);
                    if (result.Vertical.IsAligned)
                        verticalResult.AlignmentData.Merge(result.Vertical.AlignmentData);
                }
                return new AlignResult(horizontalResult, verticalResult);
            }, dc => {});
        }

        /// <summary>
        /// 显示对齐信息。
        /// </summary>
        /// <param name="mergeBoundsEdgeOverPoint">是否合并边框线段、且覆盖点信息。</param>
        internal void Draw(Rect bounds, Point point, bool mergeBoundsEdgeOverPoint)
        {
            DrawPrivate(aligner => aligner.Align(bounds, point), dc =>
            {
                if (mergeBoundsEdgeOverPoint)
                {
                    // Top is tested before bottom with else-if, so at most one horizontal edge is
                    // merged, while left and right are tested separately and both merge when the
                    // point is within 0.0625 of each.
                    if (Mathematics.Nearly.Equals(bounds.Top, point.Y, 0.0625))
                        dc.Merge(new AlignmentLine(bounds.TopLeft, bounds.TopRight), true);
                    else if (Mathematics.Nearly.Equals(bounds.Bottom, point.Y, 0.0625))
                        dc.Merge(new AlignmentLine(bounds.BottomLeft, bounds.BottomRight), true);

                    if (Mathematics.Nearly.Equals(bounds.Left, point.X, 0.0625))
                        dc.Merge(new AlignmentLine(bounds.TopLeft, bounds.BottomLeft), true);
                    if (Mathematics.Nearly.Equals(bounds.Right, point.X, 0.0625))
                        dc.Merge(new AlignmentLine(bounds.TopRight, bounds.BottomRight), true);
                }
                else
                {
                    dc.Merge(new AlignmentPoint(point), true);
                }
            });
        }

        /// <summary>
        /// 显示对齐信息。
        /// </summary>
        public void Draw(Rect bounds, Point point)
        {
            DrawPrivate(aligner => aligner.Align(bounds, point), dc =>
            {
                dc.Merge(new AlignmentPoint(point), true);
            });
        }

        /// <summary>
        /// Builds the adorner lazily over the slide's render source and adds it to the slide's
        /// adorner layer, then draws the merged result when aligned and clears the adorner
        /// otherwise.
        /// </summary>
        public void DrawPrivate(Func<AlignerBase, AlignResult> doAligning, Action<AlignmentDataCollection> mergeData)
        {
            if (_presenterAdorner == null)
            {
                _presenterAdorner = new AlignPresenterAdorner(OnRender, Board.GetRenderSource(_slide));
                _presenterAdornerLayer = AdornerLayer.GetAdornerLayer(_slide);
                _presenterAdornerLayer.Add(_presenterAdorner);
            }
            CurrentSlide = _slide;

            var finalResult = AlignForDrawing(doAligning, mergeData);

            if (finalResult.IsAligned)
            {
                _presenterAdorner.Draw(finalResult);
                return;
            }
            _presenterAdorner.ClearPresenter();
        }

        /// <summary>
        /// 绘制对齐结果，便于外部进行监听，然后自定义绘制数据。
        /// </summary>
        public void DrawAlignResult(AlignResult result)
        {
            // A null result is ignored and leaves whatever is currently drawn.
            if (result == null)
                return;

            if (_presenterAdorner == null)
            {
                _presenterAdorner = new AlignPresenterAdorner(OnRender, Board.GetRenderSource(_slide));
                _presenterAdornerLayer = AdornerLayer.GetAdornerLayer(_slide);
                _presenterAdornerLayer.Add(_presenterAdorner);
            }
            CurrentSlide = _slide;

            if (result.IsAligned)
            {
                //设置更新数据
                _presenterAdorner.Draw(result);
                return;
            }
            _presenterAdorner.ClearPresenter();
        }

        /// <summary>
        /// Unlike Align, every aligner contributes: each one's threshold is swapped for the display
        /// threshold only while doAligning runs and then restored, so the snapping threshold stays
        /// in place for Align.
        /// </summary>
        private AlignResult AlignForDrawing(Func<AlignerBase, AlignResult> doAligning, Action<AlignmentDataCollection> mergeData)
        {
            SingleAlignResult horizontalResult = new SingleAlignResult(), verticalResult = new SingleAlignResult();
            foreach (var aligner in Aligners)
            {
                double oldAlignThreshold = aligner.AlignThreshold;
                aligner.AlignThreshold = AlignmentDataCollection.Threshold; // 默认显示线段信息
                var result = doAligning(aligner);
                aligner.AlignThreshold = oldAlignThreshold;

                if (result.Horizontal.IsAligned)
                {
                    horizontalResult.AlignmentData.Merge(result.Horizontal.AlignmentData);
                    // Runs once for each aligner aligned on this axis, after that aligner's data
                    // has been merged into the collection.
                    mergeData(horizontalResult.AlignmentData);
                }

                if (result.Vertical.IsAligned)
                {
                    verticalResult.AlignmentData.Merge(result.Vertical.AlignmentData);
                    mergeData(verticalResult.AlignmentData);
                }
            }

            var finalResult = new AlignResult(horizontalResult, verticalResult);
            return finalResult;
        }

        /// <summary>
        /// Does nothing before the first draw; afterwards it detaches the adorner and drops both
        /// references, so the next draw builds a new adorner.
        /// </summary>
        public void Clear()
        {
            if (_presenterAdorner == null)
                return;
            _presenterAdorner.ClearPresenter();
            _presenterAdornerLayer.Remove(_presenterAdorner);
            _presenterAdorner = null;
            _presenterAdornerLayer = null;
        }

        /// <summary>
        /// The horizontal and vertical data are combined with a set union, so an item equal on both
        /// axes is drawn once.
        /// </summary>
        private void OnRender(DrawingContext dc, AlignResult result)
        {
            foreach (var data in result.Horizontal.AlignmentData.Union(result.Vertical.AlignmentData))
            {
                AlignmentPresenter presenter;
                if (!Presenters.TryGetValue(data.GetType(), out presenter))
                {
                    // A presenter type comes from AlignmentPresenterAttribute on the concrete data
                    // type and is created through its parameterless constructor, then cached for
                    // later renders.
                    var attribute = data.GetType().GetCustomAttribute<AlignmentPresenterAttribute>();
                    var presenterType = attribute?.PresenterType;
                    if (presenterType == null)
                    {
                        Presenters.Add(data.GetType(), null);
                        continue;
                    }
                    presenter = (AlignmentPresenter)Activator.CreateInstance(presenterType);
                    Presenters.Add(data.GetType(), presenter);
                }

                if (presenter == null)
                    continue;

                // Hands the presenter this engine's content-to-board conversion, so data
                // coordinates are mapped with the slide's current scale and offset.
                presenter.BoardPoint = BoardPoint;
                presenter.Draw(dc, data);
            }
        }

        /// <summary>
        /// Scales, then offsets: scale 2 and offset (10,5) map (3,4) to (16,13).
        /// </summary>
        protected Point BoardPoint(double x, double y)
        {
            var scale = Board.GetContentScale(_slide);
            var offset = Board.GetContentOffset(_slide);
            return new Point(x * scale + offset.X, y * scale + offset.Y);
        }

        /// <summary>
        /// Holds the last result to render; Draw and ClearPresenter replace it and invalidate, and
        /// the next OnRender draws only when a result is held.
        /// </summary>
        private class AlignPresenterAdorner : Adorner
        {
            private readonly Action<DrawingContext, AlignResult> _onRender;
            private AlignResult _renderResult;

            internal AlignPresenterAdorner([NotNull] Action<DrawingContext, AlignResult> onRender, [NotNull] UIElement adornedElement) : base(adornedElement)
            {
                _onRender = onRender;
                // Aliased edge mode draws the guide lines without anti-aliasing.
                RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            }

            internal void Draw(AlignResult result)
            {
                _renderResult = result;
                InvalidateVisual();
            }

            internal void ClearPresenter()
            {
                _renderResult = null;
                InvalidateVisual();
            }

            protected override void OnRender(DrawingContext dc)
            {
                if (_renderResult != null)
                {
                    _onRender?.Invoke(dc, _renderResult);
                }
            }
        }
    }
}
