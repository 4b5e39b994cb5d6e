/*
 * Runs hard-pen writing on a board: switching on attaches an InkCanvas to the current board, wires
 * its dynamic renderer to the board's InkBoardSettings and to a matrix that maps board points into
 * slide content coordinates, and rebuilds that matrix whenever the board's content scale or offset
 * changes. Collected strokes are dried into Ink elements, moved through the same matrix, and added
 * to the current slide. Each addition goes through InkToStaticInk, which records the undo
 * operation after a 300 ms delay, chained per slide so operations enter undo history in the order
 * the inks were added. OnSwitchOff relies on the board, descriptors and settings stored by
 * OnSwitchOn, so it must follow it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Slide = Sytazo.Paint.Framework.Slide;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 硬笔在白板上书写的模式（用于WhiteBoard）
    /// </summary>
    public class HardPenBoardWritingMode: WritingPenMode, IDisposable
    {
        private Board CurrentBoard { get; set; }

        protected InkCanvas InkCanvas { get; set; }
        
        protected Matrix TransformFromBoard { get; set; } = Matrix.Identity;

        private InkBoardSettings InkBoardSettings { get; set; }

        public HardPenBoardWritingMode()
        {
        }

        /// <inheritdoc />
        protected override void OnSwitchOn()
        {
            // The board is cached so that OnSwitchOff detaches the canvas from this same board,
            // not from whatever GetBoard returns later.
            Board board = CurrentBoard = GetBoard();
            InkBoardSettings = board.GetSettings<InkBoardSettings>();
         
            // The canvas is built once and reused across switch-on cycles. Later cycles only
            // re-add it and call Start when the board no longer holds it, which matches the Stop
            // and removal in OnSwitchOff.
            if (InkCanvas is null)
            {
                InkCanvas = new InkCanvas(false);
                // The event source is set before the renderer and Init, so the canvas takes its
                // stylus input from the board's render source when that source offers one.
                AddStylusPlugInSource(board, InkCanvas);

                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
                board.AddBoardUtilitiesElement(InkCanvas);
                InkCanvas.Init();
                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
            }
            else
            {
                if (!board.ContainsBoardUtilitiesElement(InkCanvas))
                {
                    board.AddBoardUtilitiesElement(InkCanvas);
                    InkCanvas.Start();
                }
            }

            // The slide is stamped on every switch-on, so the canvas follows the slide that is
            // current for this cycle.
            InkCanvas.SetValue(Slide.SlideProperty, CurrentSlide);
            InkBoardSettings.PropertyChanged += InkBoardSettingsOnPropertyChanged;
            // Applied once right after subscribing, so the renderer starts with the current values
            // and not only after the first change.
            UpdateInkBoardSettings();

            UpdateBoardMatrix();
            // The descriptors are kept in fields because OnSwitchOff needs them to unhook the same
            // handlers from the same board.
            _contentScaleDescriptor = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            _contentScaleDescriptor.AddValueChanged(board, UpdateBoardContentLocation);

            _contentOffsetDescriptor = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            _contentOffsetDescriptor.AddValueChanged(board, UpdateBoardContentLocation);

            base.OnSwitchOn();
        }

      
        private DependencyPropertyDescriptor _contentScaleDescriptor;

        private DependencyPropertyDescriptor _contentOffsetDescriptor;

        /// <inheritdoc />
        protected override void OnSwitchOff()
        {
            InkCanvas.Stop();

            Board board = CurrentBoard;
            board.RemoveBoardUtilitiesElement(InkCanvas);
            
            InkBoardSettings.PropertyChanged -= InkBoardSettingsOnPropertyChanged;

            _contentScaleDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);
            _contentOffsetDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);

            // Gives the most recent ink addition a chance to withdraw itself if it is short and
            // still inside its delay window (see InkToStaticInk.Reset).
            _lastSynchronizer?.Reset();
            base.OnSwitchOff();
        }
        
        /// <summary>
        /// UpdateBoardMatrix casts the result to HardPenBoardDynamicRenderer, so any override must
        /// return that type or a subclass of it.
        /// </summary>
        protected virtual DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new HardPenBoardDynamicRenderer(inkCanvas);
        }

        /// <summary>
        /// Translates by the negative content offset and then divides by the scale. For example,
        /// with offset (100, 50) and scale 2, board point (300, 150) becomes (200, 100) and then
        /// (100, 50). Both the mode and the renderer get the same matrix.
        /// </summary>
        private void UpdateBoardMatrix()
        {
            var scale = Board.GetContentScale(CurrentSlide);
            var vector = Board.GetContentOffset(CurrentSlide);

            var matrix = new Matrix();
            matrix.Translate(-vector.X, -vector.Y);
            matrix.Scale(1 / scale, 1 / scale);
            TransformFromBoard = matrix;
            ((HardPenBoardDynamicRenderer)InkCanvas.DynamicRenderer).TransformFromBoard = matrix;
        }

        /// <summary>
        /// Shared handler for both content scale and content offset changes.
        /// </summary>
        private void UpdateBoardContentLocation(object sender, EventArgs e)
        {
            UpdateBoardMatrix();
        }

        private void InkBoardSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateInkBoardSettings();
        }

        /// <summary>
        /// If the render source is not an IStylusPlugInSource, the canvas keeps its default event
        /// source.
        /// </summary>
        private void AddStylusPlugInSource(Board board, InkCanvas inkCanvas)
        {
            if (Board.GetRenderSource(board) is IStylusPlugInSource stylusSource)
            {
                inkCanvas.EventSource = stylusSource;
            }
        }

        /// <summary>
        /// Depth of nested StrokesCollected calls. Only the outermost call ends the dry.
        /// </summary>
        private int _inkSynchronizerReentrant = 0;
        private bool _allInkSynchronizersCollected = false;

        /// <summary>
        /// Begins the dry, turns every synchronizer with points into an Ink added to the current
        /// slide, and keeps the last addition for Reset. EndDry runs only when the depth counter is
        /// back at zero: an outer call raises it to 1 and a nested call to 2, the nested call drops
        /// back to 1 and skips EndDry, and the outer call reaches 0 and ends the dry.
        /// </summary>
        protected virtual void InkCanvas_StrokesCollected(object sender, InkSynchronizer e)
        {
            _allInkSynchronizersCollected = true;
            _inkSynchronizerReentrant++;

            InkToStaticInk lastInkAdding = null;
            var strokeSynchronizers = e.BeginDry();

            foreach (var synchronizer in strokeSynchronizers)
            {
                var ink = AsInk(synchronizer);

                if (ink is not null)
                {
                    // Each ink gets its own InkToStaticInk that schedules its own undo operation.
                    // Only the last one is kept for Reset.
                    lastInkAdding = new InkToStaticInk(ink, CurrentSlide);
                    lastInkAdding.AddToSlide();
                }
            }

            if (lastInkAdding is not null)
            {
                _lastSynchronizer = lastInkAdding;
            }

            _allInkSynchronizersCollected = false;
            _inkSynchronizerReentrant--;
            if (_inkSynchronizerReentrant == 0 && !_allInkSynchronizersCollected)
            {
                e.EndDry();
            }
        }

        /// <summary>
        /// Returns null for a missing or empty point collection, and the caller skips such
        /// synchronizers.
        /// </summary>
        protected virtual Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var originalStylusPointCollection = synchronizer.StylusPointCollection;

            if (originalStylusPointCollection == null || !originalStylusPointCollection.Any())
            {
                return null;
            }

            // The stroke is built on a clone of the drawing attributes rather than on the
            // synchronizer's own instance.
            DrawingAttributes drawingAttributes = synchronizer.DrawingAttributes.Clone();
            CombinedStroke stroke = new CombinedStroke(originalStylusPointCollection, drawingAttributes);
            // Moves the stroke into slide content coordinates with the matrix from
            // UpdateBoardMatrix.
            stroke.Transform(TransformFromBoard, true);

            //生成面，纯点集保存
            stroke.GetGeometry(stroke.DrawingAttributes);
          
            return new Ink(stroke);
        }

        protected void UpdateInkBoardSettings()
        {
            this.InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }

        /// <summary>
        /// Disposing while the mode is on throws in debug builds. Otherwise the board's mode is
        /// replaced with a DisposedMode before the canvas is disposed.
        /// </summary>
        public void Dispose()
        {
            if (IsOn)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("禁止在当前 " + GetType().FullName + " Mode 使用过程中，调用 Dispose 进行释放，请先在 Board 中将此 Mode 切走。仅调试下抛出，如有问题请找小林");
                }

                Board board = GetBoard();
                if (board is not null)
                {
                    board.Mode = new DisposedMode();
                }
            }

            InkCanvas?.Dispose();
        }

        /// <summary>
        /// Most recent addition from StrokesCollected. OnSwitchOff calls Reset on it.
        /// </summary>
        InkToStaticInk? _lastSynchronizer;
    }

    /// <summary>
    /// Adds one ink element to a slide at once and inserts its undo operation only after a delay.
    /// During that delay, Reset can take a short stroke back off the slide without it ever entering
    /// undo history.
    /// </summary>
    class InkToStaticInk
    {
        public InkToStaticInk(Element ink,  Sytazo.Paint.Framework.Slide slide)
        {
            _ink = ink;
            _slide = slide;
        }

        private DateTime _markCurrentTime;

        public void AddToSlide()
        {
            _markCurrentTime = DateTime.Now;
            _slide.Add(_ink);
            InsertAddingOperationDelay();
        }

        /// <summary>
        /// Acts only before the undo operation is inserted and within 300 ms of AddToSlide. The ink
        /// is removed unless it is an Ink whose stroke has at least 50 stylus points. For example,
        /// a 20-point stroke reset 100 ms after adding is removed, and NeedReset stops the pending
        /// insert. A 60-point stroke stays.
        /// </summary>
        public void Reset()
        {
            if (!IsInserted)
            {
                if (DateTime.Now - _markCurrentTime < MinDrawingTimeInMilliseconds)
                {
                    NeedReset = true;
                    Stroke stroke = null;
                    if (_ink is Ink inkStroke)
                    {
                        stroke = inkStroke.InnerStroke;
                    }

                    //保留不少于50个点的笔迹
                    if (stroke != null && stroke.StylusPoints.Count >= 50)
                    {
                        NeedReset = false;
                    }

                    if (NeedReset)
                    {
                        if (_slide.Contains(_ink))
                        {
                            _slide.Remove(_ink);
                        }
                        
                    }
                }
            }
        }

        private bool IsInserted { get; set; }

        /// <summary>
        /// Attached to the slide and holds the latest pending insert task, so additions on the same
        /// slide queue behind one another.
        /// </summary>
        private static readonly DependencyProperty LastAddOperationTaskProperty =
            DependencyProperty.RegisterAttached("LastAddOperationTask",
                typeof(Task), typeof(InkToStaticInk),
                new PropertyMetadata(null));

        /// <summary>
        /// Publishes its own task before waiting, so the next addition waits on it. It waits the
        /// delay and then the previous addition's task, and only then inserts, which keeps undo
        /// order the same as add order.
        /// </summary>
        private async void InsertAddingOperationDelay()
        {
            var lastTask = GetLastAddOperationTask();
            var taskCompletionSource = new TaskCompletionSource<bool>();

            SetLastAddOperationTask(taskCompletionSource.Task);

            await Task.Delay(MinDrawingTimeInMilliseconds);

            if (lastTask is not null)
            {
                await lastTask;
            }

            try
            {
                var slide = _slide;
                var undoRedoProvider = Board.GetUndoRedoProvider(slide);

                // Set before the NeedReset check, so any later Reset does nothing whether or not
                // the insert happens.
                IsInserted = true;

                if (NeedReset)
                {
                    return;
                }

                undoRedoProvider?.Insert(new AddInkElementOperation(slide, _ink));
            }
            finally
            {
                // Completed in finally, so a later addition waiting on this task goes ahead even
                // if the insert throws. The slide value is cleared only if no later addition has
                // replaced it.
                taskCompletionSource.SetResult(true);
                //如果当前的任务已经是最后的任务了，则移除
                if (GetLastAddOperationTask() == taskCompletionSource.Task)
                {
                    _slide.ClearValue(LastAddOperationTaskProperty);
                }
            }
        }

        private bool NeedReset { get; set; }

        /// <summary>
        /// The same 300 ms serves as the insert delay and as the window in which Reset may remove a
        /// stroke.
        /// </summary>
        private TimeSpan MinDrawingTimeInMilliseconds { get; set; } = TimeSpan.FromMilliseconds(300);

        [CanBeNull]
        private Task GetLastAddOperationTask()
        {
            return (Task)_slide.GetValue(LastAddOperationTaskProperty);
        }

        private void SetLastAddOperationTask(Task value)
        {
            _slide.SetValue(LastAddOperationTaskProperty, value);
        }
        
        readonly Element _ink;
        readonly Slide _slide;
    }

    /// <summary>
    /// A distinct operation type for ink additions. It adds no behaviour to AddElementsOperation.
    /// </summary>
    class AddInkElementOperation : AddElementsOperation
    {
        public AddInkElementOperation(Slide slide, Element element) : base(slide, element)
        {
        }
    }
}
