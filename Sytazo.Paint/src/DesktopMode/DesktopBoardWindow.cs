/*
 * A topmost window with no taskbar entry that hosts a transparent ink board for drawing over the
 * desktop. The constructor builds the board and its transparent first slide, runs the board
 * initializer, sets a red default ink and forces the window handle to exist. The Goto methods swap
 * the board's mode and whether mouse input passes through the window. The remaining methods
 * forward to the board's slides, undo history and ink settings. Loading puts the window into full
 * screen, and closing disposes the modes provider.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Shell;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Sytazo.Paint.DesktopMode
{
    public class DesktopBoardWindow : PerformanceDesktopTransparentWindow
    {
        public DesktopBoardWindow() : this(new DefaultDesktopBoardModesProvider())
        {
        }

        /// <summary>
        /// The mode GotoSelect uses; DesktopMode adds nothing to Mode.
        /// </summary>
        public Mode _desktopMode = new DesktopMode();

        private readonly IDesktopBoardModesProvider _desktopBoardModesProvider;

        public DesktopBoardWindow(IDesktopBoardModesProvider desktopBoardModesProvider)
        {
            Loaded += DesktopBoardWindow_Loaded;

            var InkBoard = new Board()
            {
                Background = Brushes.Transparent,
            };
            InkBoard.Slides[0].BackgroundInfo = new MediaBrushInfo(Brushes.Transparent);
            this.InkBoard = InkBoard;
            this.Content = InkBoard;
            ((IPaintInitializer)new Inks.Initializer()).Initialize(InkBoard);
            SetInkColor(Color.FromRgb(242, 24, 24));

            _desktopBoardModesProvider = desktopBoardModesProvider;
            Topmost = true;
            ShowInTaskbar = false;
            // 强制创建窗口句柄
            new WindowInteropHelper(this).EnsureHandle();
            this.Closing += DesktopBoardWindow_Closing;
        }

        public bool IsClosing { get; private set; }

        public Board InkBoard { get; set; }

        #region 状态转变api

        public void GotoSelect()
        {
            // Here hit-through is turned on before the mode changes. GotoInk and GotoEraser change
            // the mode first and then turn hit-through off, so pen and eraser input reaches the
            // board.
            SetTransparentHitThrough();
            InkBoard.Mode = _desktopMode;
        }

        public void GotoInk()
        {
            InkBoard.Mode = _desktopBoardModesProvider.PenMode;
            SetTransparentNotHitThrough();
        }

        public void GotoEraser()
        {
            InkBoard.Mode = _desktopBoardModesProvider.EraserMode;
            SetTransparentNotHitThrough();
        }

        #endregion 状态转变api

        #region 画布提供的基础api

        public void CleanInk()
        {
            // Only Ink elements on the current slide are removed; other slides and other element
            // types stay.
            InkBoard.CurrentSlide.RemoveAll<Inks.Ink>();
        }

        public void Undo()
        {
            InkBoard.UndoRedoProvider.Undo(1);
        }

        public void Redo()
        {
            InkBoard.UndoRedoProvider.Redo(1);
        }

        public void SetInkColor(string color)
        {
            // Accepts any string ColorConverter understands, such as "#FF0000" or "Red"; a string
            // it cannot parse throws before the settings change.
            SetInkColor((Color)ColorConverter.ConvertFromString(color));
        }

        public void SetInkColor(Color color)
        {
            InkBoard.GetSettings<InkBoardSettings>().InkColor = color;
        }

        public void SetInkThickness(double thickness)
        {
            InkBoard.GetSettings<InkBoardSettings>().InkThickness = thickness;
        }

        public void GoToSlide(int index)
        {
            var count = InkBoard.Slides.Count;
            // Transparent slides are added until the index exists. For example, with 3 slides and
            // index 5, 5 - 3 + 1 = 3 slides are inserted, giving 6, and GoTo(5) lands on the last;
            // an index below the count inserts nothing.
            if (count <= index)
            {
                InkBoard.Insert(Enumerable.Repeat(0, index - count + 1).Select(x =>
                    new Slide()
                    {
                        BackgroundInfo = new MediaBrushInfo(Brushes.Transparent)
                    }).ToList());
            }
            InkBoard.GoTo(index);
        }

        public void ClearSlides()
        {
            // The slide passed to Clear gets the same transparent background as the slides made in
            // the constructor and in GoToSlide.
            InkBoard.Clear(
                new Slide()
                {
                    BackgroundInfo = new MediaBrushInfo(Brushes.Transparent)
                }
            );
        }

        #endregion 画布提供的基础api

        private void DesktopBoardWindow_Closing(object sender, CancelEventArgs e)
        {
            // IsClosing stays true from here until the window loads again.
            this.IsClosing = true;
            this._desktopBoardModesProvider.Dispose();
        }

        private void DesktopBoardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IsClosing = false;
            UpdateWindowPosition();
        }

        /// <summary>
        ///  更新窗口位置为指定的位置及大小
        /// </summary>
        /// <param name="point"></param>
        /// <param name="size"></param>
        public virtual void UpdateWindowPosition(Point? point = null, Size? size = null)
        {
            // Full screen is ended before the optional position and size are applied and started
            // again afterwards; with no arguments, as from the Loaded handler, only the end and
            // restart happen.
            FullScreenHelper.EndFullScreen(this);
            if (point != null)
            {
                Left = point.Value.X;
                Top = point.Value.Y;
            }
            if (size != null)
            {
                Width = size.Value.Width;
                Height = size.Value.Height;
            }
            FullScreenHelper.StartFullScreen(this);
        }
    }


}
