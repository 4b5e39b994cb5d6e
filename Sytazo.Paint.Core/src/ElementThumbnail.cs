/*
 * Stands in on a slide for a group of elements while they are being transformed, drawing bitmaps
 * of them instead of the live elements. The constructor computes the group's bounds on the slide
 * and takes one whole-group snapshot. It places itself at those bounds through a translate render
 * transform. It also hands the elements' object data to one static offscreen board that runs its
 * own STA dispatcher thread. There the part of the group inside the board's visible area, mapped
 * back through the accumulated `Transform` matrices, is rendered into a second image. Results come
 * back to this element's dispatcher, and `OnThumbnailReady` redraws and queues another capture for
 * as long as the element stays loaded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Sytazo.IO;
using Sytazo.Mathematics;
using Sytazo.Paint;
using Sytazo.Paint.Images;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;
using Sytazo.Windows.Storage;
using Ellipse = System.Windows.Shapes.Ellipse;
using FrameworkElement = System.Windows.FrameworkElement;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using TransformOperation = Sytazo.Windows.Controls.TransformOperation;

namespace Sytazo.Paint
{
    public class ElementThumbnail : FrameworkElement
    {
        /// <summary>
        /// Set by the Loaded and Unloaded handlers and read from both dispatchers. It gates the
        /// capture loop in `OnThumbnailReady` and `UpdateThumbnail`, so captures stop once the
        /// thumbnail leaves the visual tree.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Whole-group image taken once in the constructor. `OnRender` stretches it over the full
        /// ActualWidth by ActualHeight area, or uses it only for the eight tiles around `_source`.
        /// </summary>
        private readonly BitmapSource _snapshot;
        /// <summary>
        /// 缩略图区域
        /// </summary>
        private Rect _snappingBounds;
        /// <summary>
        /// Image of just the visible part of the group. Null means `OnRender` draws `_snapshot`
        /// alone. `TakePart` writes it together with `_sourcecBounds` on this element's dispatcher.
        /// </summary>
        private BitmapSource _source;
        /// <summary>
        /// 内容区域
        /// </summary>
        private Rect _sourcecBounds;
        /// <summary>
        /// 对缩略图的变换
        /// </summary>
        private Matrix _transform = Matrix.Identity;

        /// <summary>
        /// Forces a layout pass on a slide that no window lays out. When ActualWidth or
        /// ActualHeight is 0, the declared Width or Height is used instead, so ActualWidth 0 with
        /// Width 800 measures at 800. The int casts drop fractions, so 800.7 becomes 800.
        /// </summary>
        private void UpdateLayout(Slide slide)
        {
            var width = (int)slide.ActualWidth;

            if (width == 0)
                width = (int)slide.Width;

            var height = (int)slide.ActualHeight;

            if (height == 0)
                height = (int)slide.Height;

            slide.Measure(new Size(width, height));
            slide.Arrange(new Rect(0, 0, width, height));
            slide.UpdateLayout();

            foreach (var element in slide.Elements.OfType<FrameworkElement>())
            {
                element.UpdateLayout();
            }
        }

        /// <summary>
        /// With an empty sequence the constructor returns before hooking Loaded and Unloaded, so no
        /// size is set and nothing is captured.
        /// </summary>
        public ElementThumbnail([NotNull] Slide slide, [NotNull] IEnumerable<IElement> elements)
        {
            if (slide == null)
                throw new ArgumentNullException("slide");

            if (elements == null)
                throw new ArgumentNullException("elements");

            // Reuses the caller's list when it is one, so the sequence is not enumerated again by
            // the several passes below.
            var elementArray = elements as IList<IElement> ?? elements.ToArray();

            if (!elementArray.Any())
                return;

            Loaded += (sender, args) => _isLoaded = true;
            Unloaded += (sender, args) => _isLoaded = false;

            // Starts from the elements' own bounds, then widens them with each visual's rendered
            // bounds so that content drawn beyond those bounds is still captured.
            var bounds = elementArray.GetBounds(slide);

            foreach (var visual in elementArray.OfType<Visual>())
            {
                var localBounds = VisualTreeHelper.GetDescendantBounds(visual);
                var trans = visual.TransformToVisual(slide);

                localBounds = trans.TransformBounds(localBounds);

                // An element with nothing rendered yields `Rect.Empty`, whose Left is positive
                // infinity, so it is skipped instead of being merged into the union.
                if (double.IsInfinity(localBounds.Left) ||
                    double.IsInfinity(localBounds.Right) ||
                    double.IsInfinity(localBounds.Top) ||
                    double.IsInfinity(localBounds.Bottom))
                    continue;

                bounds.Union(localBounds);
            }

            // Fixed for the thumbnail's lifetime. Every later capture in `UpdateThumbnail` reuses
            // this rectangle in slide coordinates.
            _snappingBounds = bounds;
            // 创建内容图像。
            TakePart(slide, elementArray, bounds);
            // 创建整体图像。
            _snapshot = Take(elementArray, slide, MaxDimension);

            // Object data and board size are read here, on this element's thread, because the
            // offscreen board lives on another dispatcher and WPF objects can only be touched from
            // the thread that owns them.
            var snappingInfos = elementArray.Select(x => x.GetObjectData()).ToArray();
            var fakeBoardSize = new Size(slide.ParentBoard.ActualWidth, slide.ParentBoard.ActualHeight);

            // Reading `FakeBoard` may block here for up to five seconds the first time. The queued
            // work loads the data, lays out the board at the real board's size so that `TakePart`
            // sees the same visible area, captures, and then posts `OnThumbnailReady` back to this
            // element.
            FakeBoard.Dispatcher.BeginInvoke(new Action(() =>
            {
                FakeBoard.SetObjectData(snappingInfos);

                UpdateLayout(_fakeBoard.Slide);

                _fakeBoard.Slide.ParentBoard.Width = fakeBoardSize.Width;
                _fakeBoard.Slide.ParentBoard.Height = fakeBoardSize.Height;
                // Measures with unbounded space, then arranges at exactly the copied size, so the
                // board's ActualWidth and ActualHeight match the real board's.
                _fakeBoard.Slide.ParentBoard.Measure(
                    new Size(double.PositiveInfinity, double.PositiveInfinity));
                _fakeBoard.Slide.ParentBoard.Arrange(new Rect(fakeBoardSize));

                // `TakePart` runs against the offscreen slide and its canvas elements but with
                // `_snappingBounds` taken from the real slide, so both slides must share the same
                // coordinate layout.
                _fakeBoard.Slide.UseReloadedElements(x => TakePart(x, x.Canvas.ElementCollection, _snappingBounds));
                // ContextIdle priority lets pending layout and render work on this element's
                // dispatcher finish before the redraw.
                Dispatcher.BeginInvoke(new Action(OnThumbnailReady), DispatcherPriority.ContextIdle);

            }));

            // Places the thumbnail at the group's top-left in slide coordinates at the group's
            // size. For bounds (100,50,200,80) it sits at 100,50 and is 200 by 80. `MoveSnap`
            // later appends drag deltas onto this same matrix.
            var matrix = new Matrix();
            matrix.Translate(_snappingBounds.Left, _snappingBounds.Top);
            var transform = new MatrixTransform(matrix);

            Opacity = 0.95;
            Width = _snappingBounds.Width;
            Height = _snappingBounds.Height;
            RenderTransform = transform;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (_source == null)
            {
                dc.DrawImage(_snapshot, new Rect(new Size(ActualWidth, ActualHeight)));
            }
            else
            {
                // The thumbnail's own area is cut into a 3x3 grid whose centre cell is the region
                // covered by `_source`.
                var localBounds = new Rect(new Size(ActualWidth, ActualHeight));
                var srcRect = new Rect(_sourcecBounds.X, _sourcecBounds.Y, _sourcecBounds.Width, _sourcecBounds.Height);
                var destRects = RectExtensions.Split(localBounds, srcRect);
                var bounds = new System.Windows.Rect(0, 0, _snapshot.Width, _snapshot.Height);
                var srcRect2 = srcRect;

                // Maps the centre region from element units into snapshot units so the tiles of
                // both grids line up. With ActualWidth 200 and a snapshot 400 wide, the factor is
                // 2, and a region at x 50 and 100 wide becomes x 100 and 200 wide.
                srcRect2.Scale(_snapshot.Width / ActualWidth, _snapshot.Height / ActualHeight);

                var viewports = RectExtensions.Split(bounds, srcRect2);

                // Paints the eight outer tiles from the matching parts of the snapshot. The centre
                // is skipped because `_source` covers it, and empty tiles, where the region
                // touches an edge, are skipped too.
                for (var x = 0; x < 3; x++)
                {
                    for (var y = 0; y < 3; y++)
                    {
                        if (x == 1 && y == 1)
                            continue;

                        var destRect = destRects[x, y];

                        if (destRect == Rect.Empty)
                            continue;

                        var brush = new ImageBrush(_snapshot)
                        {
                            ViewboxUnits = BrushMappingMode.Absolute,
                            Viewbox = viewports[x, y]
                        };

                        dc.DrawRectangle(brush, null, destRect);
                    }
                }

                // The visible-part image is drawn last, over the centre cell at its offset within
                // the thumbnail.
                dc.DrawImage(_source, srcRect);
            }
        }

        /// <summary>
        /// Each run queues another capture through `UpdateThumbnail`, and each capture posts this
        /// method again. The loop therefore repeats for as long as the thumbnail stays loaded.
        /// </summary>
        private void OnThumbnailReady()
        {
            if (_isLoaded)
            {
                InvalidateVisual();
                UpdateThumbnail();
            }
        }

        /// <summary>
        /// Matrices accumulate in call order, so translate(10,0) followed by translate(5,0) gives
        /// translate(15,0). This only affects where the next `TakePart` looks; the on-screen
        /// position comes from `RenderTransform`.
        /// </summary>
        public void Transform(Matrix matrix)
        {
            _transform.Append(matrix);
        }

        /// <summary>
        /// Runs on the offscreen board's thread. The 500 ms sleep blocks that dispatcher, which
        /// spaces captures apart, and `_isLoaded` is checked again afterwards because the thumbnail
        /// may have been unloaded during the wait.
        /// </summary>
        private void UpdateThumbnail()
        {
            FakeBoard.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!_isLoaded)
                    return;

                Thread.Sleep(500);

                if (!_isLoaded)
                    return;

                TakePart(FakeBoard.Slide, FakeBoard.Slide.Canvas.ElementCollection, _snappingBounds);
                Dispatcher.BeginInvoke(new Action(OnThumbnailReady), DispatcherPriority.ContextIdle);

            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Finds which part of the group is visible on the board and renders only that part. If no
        /// part is visible, the previous `_source` is kept. If nearly the whole group is visible,
        /// `_source` is cleared so `OnRender` falls back to the snapshot. Otherwise the part is
        /// rasterized and its offset within the group is stored.
        /// </summary>
        private void TakePart(Slide slide, IList<IElement> elements, Rect elementBounds)
        {
            // slide 上的某个区域。
            var localBounds = elementBounds;
            // `Matrix` is a struct, so inverting this copy leaves `_transform` unchanged.
            var matrix = _transform;
            // The board's top-left and bottom-right corners are expressed in slide coordinates.
            var transformedBounds = new Rect(slide.ParentBoard.TranslatePoint(new Point(), slide),
                slide.ParentBoard.TranslatePoint(new Point(slide.ParentBoard.ActualWidth, slide.ParentBoard.ActualHeight), slide));
            matrix.Invert();
            // Undoes the accumulated thumbnail movement, so the board's area is expressed where
            // the elements sat when the thumbnail was created. Under rotation `Rect.Transform`
            // yields the axis-aligned box around the result.
            transformedBounds.Transform(matrix);
            var intersectedBounds = transformedBounds;

            intersectedBounds.Intersect(localBounds);

            if (intersectedBounds.IsEmpty)
                return;

            // Only the visible part of the elements is captured.
            transformedBounds = intersectedBounds;

            // The comparison is given a tolerance argument of 10, so a visible part that differs
            // only slightly from the whole group counts as the whole group.
            if (Nearly.Equals(localBounds, intersectedBounds, 10))
            {
                _source = null;
                _sourcecBounds = new Rect();
                return;
            }

            // The absolute viewbox limits the brush to the visible region. One element is used
            // directly as the brush visual, while several are first composed by `CreateVisual`
            // into slide coordinates.
            var sp = new Rectangle
            {
                Fill = new VisualBrush(elements.Count == 1 ? CreateVisual(elements.First()) : CreateVisual(slide, elements))
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = transformedBounds
                },
                Width = transformedBounds.Width,
                Height = transformedBounds.Height
            };
            // `measure` is true because this rectangle sits in no tree and would otherwise have no
            // size when rendered.
            var image = Take(sp, true, MaxDimension);

            DispatcherSwitcher.Switch(image, Dispatcher);

            // Position of the captured region relative to the group's top-left. With the group at
            // (100,50) and the region at (130,50), the region sits at (30,0) with its own size,
            // and `OnRender` uses that as the centre cell.
            var offset = transformedBounds.Location - localBounds.Location;

            var sourceBounds = new Rect(new Point(offset.X, offset.Y), transformedBounds.Size);

            // Synchronous Invoke sets both fields in one step on the thread that runs `OnRender`,
            // so a render never pairs an image with the wrong bounds.
            Dispatcher.Invoke(new Action(() =>
            {
                _source = image;
                _sourcecBounds = sourceBounds;
            }));
        }

        /// <summary>
        /// When `measure` is set, the element is measured with unbounded space and arranged at its
        /// desired size at the origin before it is rasterized.
        /// </summary>
        private BitmapSource Take(UIElement element, bool measure = false, int maxDimension = MaxDimension)
        {
            if (measure)
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                element.Arrange(new Rect(new Point(), element.DesiredSize));
            }

            return element.ToImageSource(maxDimension);
        }

        private Visual CreateVisual(IElement element)
        {
            return (Visual) element;
        }

        /// <summary>
        /// Draws each element through a VisualBrush at its rendered bounds in slide space. It then
        /// adds a transparent rectangle at the element's own bounds, which paints nothing visible
        /// but widens the drawing's extent to cover both.
        /// </summary>
        private Visual CreateVisual(Slide slide, IEnumerable<IElement> elements)
        {
            var drawingVisual = new DrawingVisual();

            using (var dc = drawingVisual.RenderOpen())
            {
                foreach (var element in elements.OfType<UIElement>())
                {
                    System.Windows.Media.VisualBrush brush = new VisualBrush(element);
                    Rect bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(element);
                    var b = element.TransformToVisual(slide).TransformBounds(bounds);
                    var point = new Point(b.X, b.Y);
                    dc.DrawRectangle(brush, null, new Rect(point, b.Size));

                    b = ((IElement)element).GetBounds(slide);
                    point = new Point(b.X, b.Y);
                    dc.DrawRectangle(Brushes.Transparent, null, new Rect(point, b.Size));
                }
            }

            return drawingVisual;
        }

        /// <summary>
        /// A null container falls back to the application's main window. Content larger than
        /// `maxDimension` on either side goes through the overload that takes the limit, so 1500 by
        /// 600 with a limit of 1024 passes 1024, while 800 by 600 uses the default overload.
        /// </summary>
        public static BitmapSource Take(IEnumerable<IElement> elements, UIElement container, int maxDimension)
        {
            container = container ?? Application.Current.MainWindow;

            var elementList = elements as IList<IElement> ?? elements.ToList();

            var drawingVisual = new DrawingVisual();

            using (var dc = drawingVisual.RenderOpen())
            {
                foreach (var element in elementList.OfType<UIElement>())
                {
                    System.Windows.Media.VisualBrush brush = new VisualBrush(element);
                    Rect bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(element);
                    var b = element.TransformToVisual(container).TransformBounds(bounds);
                    var point = new Point(b.X, b.Y);

                    dc.DrawRectangle(brush, null, new Rect(point, b.Size));

                    b = ((IElement)element).GetBounds(container);
                    point = new Point(b.X, b.Y);
                    dc.DrawRectangle(Brushes.Transparent, null, new Rect(point, b.Size));
                }
            }

            var rect = drawingVisual.ContentBounds;
            var image = maxDimension < Math.Max(rect.Width, rect.Height) ? drawingVisual.ToImageSource(maxDimension) : drawingVisual.ToImageSource();

            return image;
        }

        /// <summary>
        /// Created lazily and shared by every thumbnail. The getter waits up to five seconds for
        /// the board thread to signal, and if it does not, a `SynchronizationLockException` is
        /// thrown.
        /// </summary>
        private OutOfTreeBoard FakeBoard
        {
            get
            {
                if (_fakeBoard == null)
                {
                    CreateFakeBoardEnvironment();

                    if (!_resetEvent.WaitOne(5000))
                        throw new SynchronizationLockException("无法获取到 FakeBoard 对象，该对象可能已创建失败。");
                }

                return _fakeBoard;
            }
        }

        /// <summary>
        /// One board, one wait handle and one thread serve all thumbnails in the process.
        /// </summary>
        private static OutOfTreeBoard _fakeBoard;
        private static ManualResetEvent _resetEvent;
        private const int MaxDimension = 1024;

        /// <summary>
        /// WPF objects need an STA thread. The board is built on the new thread, the wait handle is
        /// signalled, and `Dispatcher.Run` then processes every BeginInvoke aimed at the board. If
        /// the loop throws, the static fields are reset so the next `FakeBoard` read builds a fresh
        /// environment, and the error is logged. The thread is a background thread, so it does not
        /// keep the process alive.
        /// </summary>
        private static void CreateFakeBoardEnvironment()
        {
            _resetEvent = new ManualResetEvent(false);

            var thread = new Thread(() =>
            {
                _fakeBoard = new OutOfTreeBoard();
                _resetEvent.Set();

                try
                {
                    Dispatcher.Run();
                }
                catch (Exception e)
                {
                    _resetEvent?.Dispose();
                    _resetEvent = null;
                    _fakeBoard = null;
                    Log.Error(nameof(OutOfTreeBoard), e);
                }
            }) {IsBackground = true};

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Throws when no board exists. Otherwise it asks the board's dispatcher to shut down
        /// asynchronously and clears the static fields, so a later `FakeBoard` read starts a new
        /// environment.
        /// </summary>
        private static void DestroyFakeBoardEnvironment()
        {
            if (_fakeBoard == null)
                throw new InvalidOperationException("不能摧毁一个并未创建的虚拟 Board 环境。");

            _resetEvent?.Dispose();
            _fakeBoard.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            _resetEvent = null;
            _fakeBoard = null;
        }
    }
}
