/*
 * A writing-pen mode that, when switched on, places an InkCanvas either on the board's utilities
 * layer or on the current slide. It then follows the board's ink settings and undoes all of this
 * when switched off. The canvas is created once and reused, restarted whenever it is re-added. In
 * board mode it keeps a board-to-slide matrix, rebuilt whenever the board's content scale or
 * offset changes and shared with the HardPenDynamicRenderer. Collected strokes become Ink
 * elements, transformed by that matrix in board mode, and are added to the current slide.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using static Sytazo.Paint.Inks.DynamicRenderer;

namespace Sytazo.Paint.Inks.HardPenSlideWritingMode_
{
    [Obsolete("这个类还没实现完成，暂时放在这里")]
    public class HardPenWritingMode2 : WritingPenMode, IPenMode, IDisposable
    {
        
        private readonly bool _isInkInBoard;
        /// <summary>
        /// Kept so the same handlers can be detached in RemoveInkCanvasInBoard.
        /// </summary>
        DependencyPropertyDescriptor _contentScaleDescriptor;
        DependencyPropertyDescriptor _contentOffsetDescriptor;

        public HardPenWritingMode2(bool isInkInBoard)
        {
            _isInkInBoard = isInkInBoard;
        }

        /// <summary>
        /// 是否按画板的矩阵在走。
        /// </summary>
        public bool IsInkInBoard => _isInkInBoard;

        /// <summary>
        /// The canvas must exist before UpdateInkBoardSettings, which dereferences its renderer.
        /// </summary>
        protected override void OnSwitchOn()//开关on
        {
            Framework.Board board = GetBoard();
            InkBoardSettings = Framework.Settings.BoardSettingExtensions.GetSettings<InkBoardSettings>(board);

            //添加进白板上
            if (IsInkInBoard)
            {
                AddInkCanvasInBoard(board);
            }
            else
            {
                AddInkCanvasInSlide();

            }

            InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;
            UpdateInkBoardSettings();

            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            // Stopped before removal; the Add methods call Start when re-adding an existing
            // canvas.
            InkCanvas.Stop();

            Framework.Board board = GetBoard();
            if (IsInkInBoard)
            {
                RemoveInkCanvasInBoard(board);
            }
            else
            {
                RemoveInkCanvasInSlide();
            }

            InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;
            base.OnSwitchOff();
        }

        protected Matrix TransformFromBoard
        {
            get => _transformFromBoard;
            set => _transformFromBoard = value;
        }

        private void AddInkCanvasInBoard(Framework.Board board)
        {
            // On first use the canvas is created, attached and initialised. Later, it is only
            // re-added and restarted if it is missing.
            if (InkCanvas == null)
            {
                InkCanvas = new InkCanvas(updateAtRenderTime: false);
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

            // Tags the canvas with the slide it draws for.
            InkCanvas.SetValue(Slide.SlideProperty, CurrentSlide);

            UpdateBoardMatrix();

            _contentScaleDescriptor = DependencyPropertyDescriptor.FromProperty(Framework.Board.ContentScaleProperty, typeof(Framework.Board));
            // Handlers are added on every switch-on and removed on every switch-off, so the calls
            // must stay paired.
            _contentScaleDescriptor.AddValueChanged(board, UpdateBoardContentLocation);
            _contentOffsetDescriptor = DependencyPropertyDescriptor.FromProperty(Framework.Board.ContentOffsetProperty, typeof(Framework.Board));
            _contentOffsetDescriptor.AddValueChanged(board, UpdateBoardContentLocation);

        }

        private void RemoveInkCanvasInBoard(Framework.Board board)
        {
            board.RemoveBoardUtilitiesElement(InkCanvas);
            _contentScaleDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);
            _contentOffsetDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);
        }

        private void UpdateBoardMatrix()
        {
            double contentScale = Framework.Board.GetContentScale(CurrentSlide);
            Vector contentOffset = Framework.Board.GetContentOffset(CurrentSlide);

            // Translating and then scaling maps p to (p − offset)/scale. With an offset of
            // (100,50) and a scale of 2, the board point (300,250) becomes (100,100).
            Matrix matrix = new Matrix();
            matrix.Translate(-contentOffset.X, -contentOffset.Y);
            matrix.Scale(1 / contentScale, 1 / contentScale);

            // The cast requires GetDynamicRenderer to return a HardPenDynamicRenderer in board
            // mode.
            TransformFromBoard = matrix;
            ((HardPenDynamicRenderer)InkCanvas.DynamicRenderer).TransformFromBoard = matrix;
        }

        private void AddInkCanvasInSlide()
        {
            Slide slide = CurrentSlide;
            if (InkCanvas == null)
            {
                Framework.Board board = GetBoard();
                InkCanvas = new InkCanvas(updateAtRenderTime: false);
                // Pen input reaches the slide canvas through the board's render source, but only
                // if that source is an IStylusPlugInSource.
                AddStylusPlugInSource(board, InkCanvas);

                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);

                slide.AddUtilities(InkCanvas);

                InkCanvas.Init();
                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
            }
            else
            {
                if (!slide.ContainsUtilities(InkCanvas))
                {
                    slide.AddUtilities(InkCanvas);

                    InkCanvas.Start();
                }
            }
        }

        private void RemoveInkCanvasInSlide()
        {
            CurrentSlide.RemoveUtilities(InkCanvas);
        }

        protected virtual DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new HardPenDynamicRenderer(inkCanvas, IsInkInBoard);
        }

        private void AddStylusPlugInSource(Framework.Board board, InkCanvas inkCanvas)
        {
            if (Framework.Board.GetRenderSource(board) is IStylusPlugInSource stylusPlugInSource)
            {
                inkCanvas.EventSource = stylusPlugInSource;
            }
        }

        protected InkCanvas InkCanvas { get; set; }

        /// <summary>
        /// 设置
        /// </summary>
        private InkBoardSettings InkBoardSettings { get; set; }


        /// <summary>
        /// Counts how deeply StrokesCollected is re-entered, so that only the outermost call ends
        /// the dry.
        /// </summary>
        private int _ignoreCount = 0;


        private bool _clearing;


        private Matrix _transformFromBoard = Matrix.Identity;
        //把画板里的对象转换成白板上的对象

        #region 属性处理
        private void UpdateBoardContentLocation(object? sender, EventArgs e)
        {
            UpdateBoardMatrix();
        }
        ///属性格式改变
        private void InkBoardSettings_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateInkBoardSettings();
        }
        #endregion

        //Ink生成制图
        protected virtual void InkCanvas_StrokesCollected(object? sender, InkSynchronizer e)
        {
            _clearing = true;
            _ignoreCount++;

            // Each synchronizer that yields a non-null Ink becomes an element on the current
            // slide.
            foreach (InkSynchronizer.StrokeSynchronizer synchronizer in e.BeginDry())
            {
                Ink? ink = AsInk(synchronizer);
                if (ink != null)
                {
                    CurrentSlide.Add(ink);
                }
            }
            _clearing = false;
            _ignoreCount--;

            if (_ignoreCount == 0 && !_clearing)
            {
                e.EndDry();
            }
        }
        //Ink制图处理
        protected virtual Ink? AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            // Null or empty point sets give null and are skipped by the caller.
            var points = synchronizer.StylusPointCollection;
            if (points == null || !points.Any())
            {
                return null;
            }

            // The clone keeps the stored ink from sharing the canvas's attribute object.
            DrawingAttributes drawingAttributes = synchronizer.DrawingAttributes.Clone();
            CombinedStroke stroke = new CombinedStroke(points, drawingAttributes);

            if (IsInkInBoard)
            {
                // Converts board coordinates to slide coordinates and scales the tip with them.
                stroke.Transform(TransformFromBoard, applyToStylusTip: true);
            }

            stroke.GetGeometry(stroke.DrawingAttributes);

            return new Ink(stroke);
        }
        //生成线的类型设置
        protected void UpdateInkBoardSettings()
        {
            // Runs on switch-on and again on every settings property change.
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }

        public void Dispose()
        {
            InkCanvas?.Dispose();
        }

    }

}
