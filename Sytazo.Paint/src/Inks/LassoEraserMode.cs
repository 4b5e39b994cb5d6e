/*
 * Point-style eraser mode that hides inks as the main device passes over them and removes them
 * when the device lifts. On device down it snapshots the slide's inks and their strokes, and each
 * move hit-tests the newest few points against those strokes. On device up the hidden inks still
 * on the slide are removed as one undo step, and an EraserMask undo step is added once no device
 * remains. A cursor element follows moves and hovers and fades out after a deferred task.
 * SelectEraseMode in the same file combines a selection eraser that is limited to Ink with an
 * operation that raises erase events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks
{
    public class LassoEraserMode : Mode, IEraserMode
    {
        /// <summary>
        /// Snapshot of the slide's inks taken on device down. OnDeviceMove maps each hit stroke
        /// back to its ink by reference through this array.
        /// </summary>
        private Ink[] m_tempInks;
        private readonly List<Ink> m_deleted = new List<Ink>();
        private readonly List<Point> m_points = new List<Point>();

        private EraserMask m_eraserMask;

        /// <summary>
        /// Holds the strokes still open to hit testing during the gesture. A stroke is removed once
        /// hit, so its ink is not recorded again.
        /// </summary>
        private StrokeCollection m_strokeCollection;

        private readonly DispatcherTask m_deferredOperation;

        /// <summary>
        /// Keeping only the newest three points makes each hit test cover a short trailing path,
        /// not the whole gesture.
        /// </summary>
        private static readonly int MaxPoints = 3;

        public LassoEraserMode()
        {
            // The cursor starts at default size. UpdateEraserCursor gives it the board's eraser
            // size when it is first added to the slide.
            EraserCursor = MakeDefaultCursorElement(default(Size));
            m_deferredOperation = new DispatcherTask(500, HideEraserCursor);
        }

        protected PointEraserBoardSettings PointEraserBoardSettings
        {
            get { return CurrentSlide.GetSettings<PointEraserBoardSettings>(); }
        }

        public FrameworkElement EraserCursor { get; set; }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            m_deleted.Clear();
            m_points.Clear();
            m_strokeCollection = new StrokeCollection();
            var inks = CurrentSlide.Elements.OfType<Ink>();
            m_tempInks = inks as Ink[] ?? inks.ToArray();
            foreach (Ink ink in m_tempInks)
            {
                Stroke stroke = ink.InnerStroke;
                m_strokeCollection.Add(stroke);
            }
            // A new mask is created only when GetDeviceCount returns 1 here. Otherwise the
            // existing mask stays in use.
            if (GetDeviceCount() == 1)
            {
                m_eraserMask = new EraserMask(CurrentSlide);
            }

            base.OnDeviceDown(e);
        }
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            // Only the main device erases. Moves from other devices are ignored, and that includes
            // moving the cursor.
            if (GetMainDeviceId() != e.Id)
            {
                return;
            }
            Point point = e.Position;
            MoveEraserCursorTo(point);
            m_points.Add(point);

            // The retained points are tested with an ellipse of the board's point eraser size.
            // Strokes already hit were removed from the collection earlier, so they cannot match
            // again.
            foreach (Stroke stroke in m_strokeCollection.HitTest(m_points, new EllipseStylusShape(PointEraserBoardSettings.PointEraserSize.Width, PointEraserBoardSettings.PointEraserSize.Height)))
            {
                foreach (Ink ink in m_tempInks)
                {
                    // Contains skips inks that left the slide after the snapshot was taken.
                    if (ReferenceEquals(stroke, ink.InnerStroke) && CurrentSlide.Contains(ink))
                    {
                        // While the device moves, inks are only hidden. Actual removal happens in
                        // OnDeviceUp, where all of them are recorded as one undo step.
                        ink.Visibility = Visibility.Hidden;
                        m_deleted.Add(ink);
                        m_strokeCollection.Remove(stroke);
                    }
                }
            }
            if (m_points.Count > MaxPoints)
            {
                // Trimming happens after the hit test. With 5 points and MaxPoints 3, the first 2
                // points are dropped.
                m_points.RemoveRange(0, m_points.Count - MaxPoints);
            }
            m_eraserMask?.MoveTexture(point, PointEraserBoardSettings.PointEraserSize);

            base.OnDeviceMove(e);
        }
        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            MoveEraserCursorTo(e.Position);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (m_deleted.Any())
            {
                // Inks that left the slide during the gesture are filtered out before removal and
                // before the undo step is recorded.
                List<Ink> realRemove =
                    m_deleted.Where((ink) => CurrentSlide.Contains(ink))
                        .ToList();
                CurrentSlide.Remove(realRemove);
                foreach (Ink ink in realRemove)
                {
                    // Visibility is restored after removal, so these inks do not stay hidden if
                    // they are later added back.
                    ink.Visibility = Visibility.Visible;
                }
                var removeOperation = new RemoveElementsOperation(CurrentSlide, realRemove);
                CurrentSlide.GetUndoRedoProvider().Insert(removeOperation);
            }
            // The mask's undo step is recorded only when no device remains. CreateUndoRedo may
            // return null, and then nothing is inserted.
            if (GetDeviceCount() == 0)
            {
                var operation = m_eraserMask?.CreateUndoRedo();
                if (operation != null)
                {
                    CurrentSlide.GetUndoRedoProvider().Insert(operation);
                }
            }
            base.OnDeviceUp(e);
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            // The system cursor is hidden because EraserCursor is drawn in its place.
            CurrentSlide.Cursor = System.Windows.Input.Cursors.None;
            CurrentSlide.MouseLeave += CurrentSlide_MouseLeave;
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            CurrentSlide.RemoveUtilities(EraserCursor);
            CurrentSlide.ClearValue(FrameworkElement.CursorProperty);
            CurrentSlide.MouseLeave -= CurrentSlide_MouseLeave;
            m_eraserMask = null;
        }

        public static FrameworkElement MakeDefaultCursorElement(Size pointEraserSize)
        {
            return EraserSettings.DefaultCreateEraserVisual(pointEraserSize);
        }

        private void UpdateEraserCursor()
        {
            EraserCursor.Width = PointEraserBoardSettings.PointEraserSize.Width;
            EraserCursor.Height = PointEraserBoardSettings.PointEraserSize.Height;
        }

        private void MoveEraserCursorTo(Point point)
        {
            // The cursor is added when it has no parent: on the first move or hover, and again
            // after MouseLeave or switch-off removed it.
            if (VisualTreeHelper.GetParent(EraserCursor) == null)
            {
                CurrentSlide.AddUtilities(EraserCursor);
                UpdateEraserCursor();
            }

            // 为防止闪烁，立即剥离所有动画
            EraserCursor.BeginAnimation(UIElement.OpacityProperty, null);
            // Clearing the animation lets this local value of 1 take effect, which cancels any
            // fade started by HideEraserCursor.
            EraserCursor.Opacity = 1;

            var transform = EraserCursor.RenderTransform as TranslateTransform;
            if (transform == null)
            {
                transform = new TranslateTransform();
                EraserCursor.RenderTransform = transform;
            }
            // Centers the cursor on the point. For example, size 40x40 at (100,100) gives an
            // offset of (80,80).
            transform.X = point.X - PointEraserBoardSettings.PointEraserSize.Width / 2;
            transform.Y = point.Y - PointEraserBoardSettings.PointEraserSize.Height / 2;

            // Every move or hover restarts the task, so the cursor fades only once input has
            // paused for the task's delay.
            m_deferredOperation.Restart();
        }

        private void CurrentSlide_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CurrentSlide.RemoveUtilities(EraserCursor);
        }

        private void HideEraserCursor()
        {
            // While the left mouse button is held, the fade is put off by restarting the task.
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                m_deferredOperation.Restart();
                return;
            }
            var animation = new DoubleAnimation
            {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(200),
            };

            EraserCursor.BeginAnimation(UIElement.OpacityProperty, animation);
        }
    }

    /// <summary>
    /// 选择擦除模式
    /// </summary>
    public class SelectEraseMode : CompositeMode, IEraserMode
    {
        /// <summary>
        /// 选择擦除模式
        /// </summary>
        public SelectEraseMode()
        {
            // Only Ink is erased unless ErasingFilter is replaced. The four drag events are routed
            // to PointEraseEventHelper.
            _selectionEraseModeOperation = new SelectionEraseModeOperation
            {
                ErasingFilter = OnlyInkCanBeErased
            };
            _selectionEraseModeOperation.DragCancelEvent += PointEraseEventHelper.OnPointEraseCanceled;
            _selectionEraseModeOperation.DragStartedEvent += PointEraseEventHelper.OnPointEraseStarted;
            _selectionEraseModeOperation.DragDeltaEvent += PointEraseEventHelper.OnPointErasing;
            _selectionEraseModeOperation.DragCompletedEvent += PointEraseEventHelper.OnPointEraseCompleted;
            ModeOperations.Add(_selectionEraseModeOperation);
            ModeOperations.Add(new SelectionEraseModeEventOperation());
        }

        private static bool OnlyInkCanBeErased(Element element)
        {
            return element is Ink;
        }

        /// <summary>
        /// 擦除元素的过滤器
        /// </summary>
        public System.Predicate<Element> ErasingFilter { get => _selectionEraseModeOperation.ErasingFilter; set => _selectionEraseModeOperation.ErasingFilter = value; }

        private readonly SelectionEraseModeOperation _selectionEraseModeOperation;
    }
}
